using UnityEngine;
/// <summary>
/// When destroyed, it advances chain elementID; Init must have run first.
/// </summary>
public class QuestCollectSingleElement : MonoBehaviour {

	QuestCollect mQuestCollect;
	int elementID;

	public void Init(QuestCollect _QC,int id)
	{
		mQuestCollect = _QC;
		this.elementID = id;
	}
	private void OnDestroy()
	{
		
		mQuestCollect.CollectEllement(elementID);
	}
}
