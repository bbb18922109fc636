/*
 * Keeps one lazily created instance that loads scenes by the name of a Constants.Scene value and
 * remembers the previous and current scene names.
 */
using Assets.Scripts.define;
using Assets.Scripts.UIController;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Utils
{
    public class GameSceneManager
    {
        public string PreSceneStr;
        public string CurrentSceneStr;

        private static GameSceneManager _instance;

        private GameSceneManager()
        {
            // Both names start as the active scene, so before any load the previous scene equals
            // the current one.
            PreSceneStr = SceneManager.GetActiveScene().name;
            CurrentSceneStr = PreSceneStr;
        }

        public static GameSceneManager Instance
        {
            get { 
				if(_instance == null)
					_instance = new GameSceneManager (); 
				return _instance; 
			}
        }


        public void LoadScene(Constants.Scene currentScene)
        {
            // The old current name moves into PreSceneStr before the load.
            PreSceneStr = CurrentSceneStr;
            CurrentSceneStr = currentScene.ToString();
            SceneManager.LoadScene(currentScene.ToString());

            if (currentScene.Equals(Constants.Scene.Lobby) && MainFrontController.Instance != null)
            {
            }

        }
    }
}
