/*
 * Serializable record pairing a car name, driver name and car color.
 */
using UnityEngine;

[System.Serializable]
public class AICarsDrivers{
	public string car;
	public string driverName;
	public Color carColor;
}
