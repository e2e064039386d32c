// A small working replacement for the CnControls input plug-in: its axes are the engine's input
// axes, which the host sets in place of the on-screen stick and buttons.
namespace CnControls
{
	public static class CnInputManager
	{
		public static float GetAxis(string axisName) => UnityEngine.Input.GetAxis(axisName);
	}
}
