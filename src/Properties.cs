/*
 * Static settings shared by all scripts; playTime gates player input.
 */
using UnityEngine;

public class Properties {

	public static int playerNumber = 2;
	public static bool playTime = false;

}
