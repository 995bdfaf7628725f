/*
 * Declares an empty component with no fields or methods.
 */
using Interactable;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class WorkerShieldController : MonoBehaviour
    {   
    }
}
