/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace WBench
{
	public class InstructionView : MonoBehaviour
	{
	}
}
