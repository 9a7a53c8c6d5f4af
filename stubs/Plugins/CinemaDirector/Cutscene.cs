// Stand-in for Cinema Suite's Cinema Director cutscene (namespace CinemaDirector). There is no timeline here: a cutscene
// that is played shows nothing and finishes on the next frame, raising CutsceneFinished as a played-out one does.
using System;
using UnityEngine;

namespace CinemaDirector
{
	public delegate void CutsceneHandler(object sender, CutsceneEventArgs e);

	public class CutsceneEventArgs : EventArgs
	{
	}

	public class Cutscene : MonoBehaviour
	{
		public event CutsceneHandler CutsceneFinished;

		private bool playing;

		public void Play()
		{
			playing = true;
		}

		/// <summary> Ends the cutscene where it stands; a stopped cutscene does not report finishing. </summary>
		public void Stop()
		{
			playing = false;
		}

		private void Update()
		{
			if (!playing)
				return;
			playing = false;
			CutsceneFinished?.Invoke(this, new CutsceneEventArgs());
		}
	}
}
