// Stand-in for the ad services: it shows no ad and writes one line naming the ad asked for.
using System;

public class AdsManager {
	public static readonly AdsManager Instance = new AdsManager ();

	public void ShowUnityAdd () {
		Console.WriteLine ("ad: Unity");
	}

	public void ShowHeyzappadd () {
		Console.WriteLine ("ad: Heyzap");
	}
}
