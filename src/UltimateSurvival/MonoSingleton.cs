using UnityEngine;

namespace UltimateSurvival
{
	public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour {
		private static T m_Instance;

		public static T Instance {
			get {
				// While no T exists, every access repeats the scene search.
				if (m_Instance == null)
				{
					m_Instance = FindObjectOfType<T>();
				}
				return m_Instance;
			}
		}

		//jeżeli Instance nie istnieje to metoda zwraca false, i może bezpiecznie odwołać się do tego singletonu bez komunikatu o braku instancji
		public bool IsInstanceExist()
		{
			// Reads only the cache and never searches.
			if (m_Instance == null)
			{
				return false;
			}
			else
			{
				return true;
			}

		}

	}
}
