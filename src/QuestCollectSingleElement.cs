/*
 * Reports its own destruction to the owning QuestCollect as a collection in chain elementID,
 * except while the application is quitting or the scene is unloading.
 */
using UnityEngine;
public class QuestCollectSingleElement : MonoBehaviour {

	QuestCollect mQuestCollect;
	int elementID;
	bool quitting;

	private void OnApplicationQuit()
	{
		quitting = true;
	}

	public void Init(QuestCollect _QC,int id)
	{
		mQuestCollect = _QC;
		this.elementID = id;
	}
	private void OnDestroy()
	{
		
		if (quitting || !gameObject.scene.isLoaded || mQuestCollect == null)
			return;
		mQuestCollect.CollectEllement(elementID);
	}
}
