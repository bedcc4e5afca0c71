using UnityEngine;

// This class is used to auto-stop any looped particle effect
[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoStopLoopedEffect : MonoBehaviour
{
	public float effectDuration = 2.5f;	// The duration in seconds until the effect should stop

	float currentDuration;

	/// <summary>
	/// Resets the countdown each time the object is enabled, so re-enabled effects run the full
	/// duration.
	/// </summary>
	void OnEnable()
	{
		// Set duration time
		currentDuration = effectDuration;
	}
	private void Update()
	{
		// Count the current duration time
		if (currentDuration > 0)
		{
			currentDuration -= Time.deltaTime;

			// If the effect should be stopped
			if (currentDuration <= 0)
			{
				// Stop effect
				GetComponent<ParticleSystem>().Stop(true);
				// Stop changing position transform for effects with demo script
				CFX_Demo_Translate CFXScript = gameObject.GetComponent<CFX_Demo_Translate>();
				if (CFXScript != null)
					CFXScript.enabled = false;
			}
		}
	}
}
