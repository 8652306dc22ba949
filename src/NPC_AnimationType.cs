/*
 * Lists NPC animation choices. None is -1, so Random gets 0 and each later member counts up by
 * one.
 */
using UnityEngine;

public enum NPC_AnimationType
{
	None = -1,
	Random,
	TalkingWithHead,
	TalkingWith2Hands,
	Talking1,
	Talking2,
	Talking3,
	Talking4,
	TalkingArgumenting,
	[InspectorName(null)]
	IdleNeutral,
	[InspectorName(null)]
	IdleHappy,
	[InspectorName(null)]
	IdleDizzy,
	[InspectorName(null)]
	IdleBreezing
}
