/*
 * Loads a scene by name after logging both the scene being left and the one being loaded.
 */
using UnityEngine.SceneManagement;
using ZalmeNo;

namespace SolreTec
{
    public static class SceneLogger
    {
        public static void ChangeScene(string name)
        {
            Log.Info($"Change scene {SceneManager.GetActiveScene().name} -> {name}");
            SceneManager.LoadScene(name);
        }
    }
}
