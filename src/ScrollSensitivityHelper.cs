/*
 * Adds extra fling to a ScrollRect when a press ends after a vertical drag of more than 100
 * pixels, capped at 1000 and scaled by tick.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollSensitivityHelper : MonoBehaviour {

	[SerializeField]
	ScrollRect scrollRect;

	float PressedY;

	/// <summary>
	/// Set to 1 on press and lowered by 2 per second, so it reaches 0 after half a second and slow
	/// drags add nothing.
	/// </summary>
	float tick;

	void Update(){

		if (tick > 0)
			tick -= Time.deltaTime * 2f;
		else if (tick < 0) 
			tick = 0;

		if (Input.GetMouseButtonDown (0)) {
			PressedY = Input.mousePosition.y;
			tick = 1;
		}

		if (Input.GetMouseButtonUp (0)) {

			var velocityY = (PressedY - Input.mousePosition.y);

			if (velocityY < -100) {
				if (velocityY < -1000)
					velocityY = -1000;
				scrollRect.velocity -= new Vector2(0, velocityY * 10f * tick);
			}else if (velocityY > 100){
				if (velocityY > 1000)
					velocityY = 1000;
				scrollRect.velocity -= new Vector2(0, velocityY * 10f * tick);
			}
		}
	
	}
}
