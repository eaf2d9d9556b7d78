/*
 * Every physics step, this sets an anti-roll stiffness from the chosen car and its condition, then
 * pushes the two wheels' suspension inputs in opposite directions.
 */
using UnityEngine;

public class AntiRollBar : MonoBehaviour {
	public Wheel wheel1;
	public Wheel wheel2;
	private mManager mmn;
	public float coefficient=10000f;

	void FixedUpdate() {
		mmn=GameObject.Find("ControlCenter").GetComponent<mManager>();
		switch (mmn.choosenCar) {
		case 1:
			// Stiffness drops as condition falls: condition 90 gives 10000 - 10*80 = 9200.
			coefficient = 10000.0f-((100-mmn.CarCondition)*80.0f);
			break;
		case 2:
			coefficient = 14000.0f-((100-mmn.CarCondition)*110.0f);
			break;
		case 3:
			coefficient = 6000.0f-((100-mmn.CarCondition)*50.0f);
			break;
		case 4:
			coefficient = 8000.0f-((100-mmn.CarCondition)*70.0f);
			break;
		// Any other car keeps the previous coefficient.
		default:
			break;
		}
		// The input is proportional to the compression difference, with the same size and opposite
		// sign on each wheel.
		float travelL = (wheel1.compression-wheel2.compression) * coefficient;
		wheel1.suspensionForceInput = travelL;
		wheel2.suspensionForceInput = -travelL;
	}
}
