/*
 * Drives a UI Text from a SmarterCountdown built in Start with a forced one-second tick and
 * settings copied from the inspector fields. The text colour follows the status (grey, green,
 * red), and the text is rewritten on each step.
 */
using UnityEngine;
using Jalbelio.Base;
using DG.Tweening;
using UnityEngine.UI;
using Jalbelio.Utils;

namespace Jalbelio.Timers {
	public class SmarterCountdownExample : MHBehaviour {
		public SmarterCountdown countdown;
		public int countToSeconds;
		public int periodsDisplayCount;
		public string debugname;
		public bool textShort;
		public bool accurate;
		public string clockFormat = string.Empty;
		
		// Use this for initialization
		void Start () {
			base.Start();
			countdown = new SmarterCountdown(debugname, 1);
			countdown.countToSeconds = countToSeconds;
			countdown.periodsDisplayCount = periodsDisplayCount;
			countdown.StatusChanged.AddListener((SmarterCountdown.Status newStatus)=>{
				this.Log("SmarterCountdownExample",newStatus.ToString());
				switch (newStatus) {
				case SmarterCountdown.Status.Waiting:
					this.GetComponent<Text>().color = Color.grey;
					break;
				case SmarterCountdown.Status.Started:
					this.GetComponent<Text>().color = Color.green;
					break;
				case SmarterCountdown.Status.Finished:
					this.GetComponent<Text>().color = Color.red;
					break;
				}
			});
			countdown.StepChanged.AddListener((SmarterCountdown instance)=>{
				// A non-empty clockFormat takes precedence; otherwise textShort and accurate
				// choose among the four text forms.
				if (clockFormat.Length > 0) GetComponent<Text>().text = instance.GetCurrentStepAsClock(clockFormat);
				else if (textShort) {
					if (accurate) GetComponent<Text>().text = instance.GetCurrentStepAsTextAccurate(true);
					else GetComponent<Text>().text = instance.GetCurrentStepAsText(true);
				} else {
					if (accurate) GetComponent<Text>().text = instance.GetCurrentStepAsTextAccurate();
					else GetComponent<Text>().text = instance.GetCurrentStepAsText();
				}
			});
			// Starting after both listeners are attached lets them receive the switch to Started
			// and the first step.
			countdown.StartCount();
		}
	}
}
