/*
 * Serializable pairing of a team ID string with its list of creatures.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

[System.Serializable]
public class CreatureTeam
{
	public string teamID;
	public List<Creature> creatures;
}
