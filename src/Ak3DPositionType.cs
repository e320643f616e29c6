/*
 * Names three ways a sound's 3D position is set: from the emitter alone, from the emitter with
 * automation, or from the listener with automation.
 */
using UnityEngine;

public enum Ak3DPositionType
{
	AK_3DPositionType_Emitter,
	AK_3DPositionType_EmitterWithAutomation,
	AK_3DPositionType_ListenerWithAutomation
}
