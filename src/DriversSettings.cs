/*
 * Serializable set of default Min and Max bounds for AI driver tuning values; the class holds data
 * only and draws no values itself.
 */
using UnityEngine;

[System.Serializable]
public class DriversSettings{
	/// <summary>
	/// Each field pair is a lower and an upper bound, and nothing in the class requires Min to stay
	/// at or below Max after inspector edits.
	/// </summary>
	public float AggressivenessOnBrakeMin = 1.5f,
				AggressivenessOnBrakeMax = 2.5f;
	public float speedSteeringFactorMin = 2,
				speedSteeringFactorMax = 3.5f;
	public float LOOKAHEAD_FACTORMin = 0.25f,
				LOOKAHEAD_FACTORMax = 0.33f;
	public float CorneringSpeedFactorMin = 0.85f,
				CorneringSpeedFactorMax = 1f;
	public float maxDriftAngleMin = 0.8f,
				maxDriftAngleMax = 5f;
	public float driftingThrotleFactorMin = 0.3f,
				driftingThrotleFactorMax = 0.5f;
	public float steeringDriftFactorMin = 0.1f,
				steeringDriftFactorMax = 0.35f;
	public float sideAvoidingFactorMin = 1f,
				sideAvoidingFactorMax = 1.2f;
	public float collisionSideFactorMin = 0.8f,
				collisionSideFactorMax = 1f;
	public float overtakeFactorMin = 0.8f,
				overtakeFactorMax = 1f;
	public float humanErrorMin = 0.01f,
				humanErrorMax = 0.5f;
	/// <summary>
	/// This is the only pair whose default range crosses zero, running from -1 to 1.
	/// </summary>
	public float overtakeSpeedDiferenceMin = -1f,
				overtakeSpeedDiferenceMax = 1f;
	/// <summary>
	/// This is a two-level range: this pair bounds the lower increment, and the pair below bounds
	/// the upper one; their defaults of 0.015-0.03 and 0.03-0.035 meet at 0.03.
	/// </summary>
	public float overtakeOffsetIncrementMinMin = 0.015f ,
				overtakeOffsetIncrementMinMax = 0.03f;
	public float overtakeOffsetIncrementMaxMin = 0.03f,
				overtakeOffsetIncrementMaxMax = 0.035f;
	public float backToLineIncrementMin = 0.01f,
				backToLineIncrementMax = 0.012f;
	public float shifFactorMin = 0.35f,
				shifFactorMax = 0.55f;
	public float tyrechangePorcentageMin = 0.1f,
				tyrechangePorcentageMax = 0.25f;
	public float fuelloadPorcentageMin = 0.1f,
				fuelloadPorcentageMax = 0.25f;
	public float FullAccelMaringMin = 1f,
				FullAccelMaringMax = 2f;
	/// <summary>
	/// The front default range of 200-300 is far wider than the back range of 25-50 below.
	/// </summary>
	public float frontCollDistMin = 200,
				frontCollDistMax = 300f;
	public float backCollDistMin = 25f,
				backCollDistMax = 50f;
	public float sideMarginMin = 0.2f,
				sideMarginMax = 1f;
	public float heightMarginMin = 5f,
				heightMarginMax = 10f;
	public float LENGTH_MARGINMin = 1f,
				LENGTH_MARGINMax = 3f;
	public float SIDE_MARGINMin = 0.2f,
				SIDE_MARGINMax = 0.5f;
}
