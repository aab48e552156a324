// Stands in for the Kino image effects (namespace Kino) the game switches on and off: AnalogGlitch
// and DigitalGlitch. Nothing is rendered on this machine: each is a plain MonoBehaviour on the camera.
using UnityEngine;

namespace Kino
{
    public class AnalogGlitch : MonoBehaviour
    {
    }

    public class DigitalGlitch : MonoBehaviour
    {
    }
}
