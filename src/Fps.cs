/*
 * Shows a frame-rate readout in the top-left corner. A coroutine refreshes the label text, and
 * OnGUI draws it in 30-point type on each GUI pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Fps : MonoBehaviour
{
	float count;
	string label = string.Empty;
	GUIStyle guiStyle = new GUIStyle(); //create a new variable
	IEnumerator Start()
	{
		GUI.depth = 2;
		while (true)
		{
				// Any time scale other than exactly 1 shows Pause instead of a rate.
				if(Time.timeScale==1)
				{
			        yield return new WaitForSeconds(0.1f);
			        // The rate comes from a single frame, e.g. a deltaTime of 0.02 gives 50.
			        count = 1 / Time.deltaTime;
			        label = "FPS: " + Mathf.Round(count);
				}
				else{label = "Pause";}
	        yield return new WaitForSeconds(0.3f);
		}
	}

	void OnGUI()
	{
		guiStyle.fontSize = 30; //change the font size
		GUI.Label(new Rect(0, 0, 100, 100), label,guiStyle);
	}
}
