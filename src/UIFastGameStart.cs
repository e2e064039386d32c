/*
 * Starts the game on the first pointer press over this UI object. The flag blocks repeat presses
 * until the object is disabled and enabled again, which clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIFastGameStart : MonoBehaviour , IPointerDownHandler
    {
        bool gameStarted;
    
        public void OnPointerDown(PointerEventData eventData)
        {
            // Used for detecting user input over the UI.
            if (!gameStarted) {
                gameStarted = true;
                GUIManager.guiInstance.StartGameButtonPressed();
            }
        
        }

        private void OnEnable()
        {
            gameStarted = false;
        }
    }
