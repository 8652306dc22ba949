/*
 * An empty MonoBehaviour component with no fields or behaviour.
 */
using UnityEngine;

namespace Soldering
{
    public class Multimeter : MonoBehaviour
    {

    }
}
