using UnityEngine;

/// <summary>
/// A character wants to be brought to a location.
/// </summary>
public class TravelToLocationMission : Mission
{
}
