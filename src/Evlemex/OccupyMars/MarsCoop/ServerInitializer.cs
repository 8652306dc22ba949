/*
 * As soon as this component starts, loads the scene chosen in the Inspector asynchronously,
 * replacing the scenes already loaded.
 */
using UnityEngine;
using Mirror;
using UnityEngine.SceneManagement;
namespace Evlemex.OccupyMars.MarsCoop
{
    public class ServerInitializer : MonoBehaviour
    {
        [SerializeField, Scene]
        private string nextScene;
        void Start()
        {
            SceneManager.LoadSceneAsync(nextScene);
        }
    }
}
