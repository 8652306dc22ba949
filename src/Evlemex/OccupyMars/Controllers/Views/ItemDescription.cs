/*
 * Empty marker component that DescriptionView instantiates and destroys as a description.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Controllers.Views
{
    public class ItemDescription : MonoBehaviour
    {

    }
}
