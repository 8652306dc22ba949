/*
 * Serializable data for a FAQ asset created from the Unity Create menu. An FAQData asset holds a
 * list of sections. Each section has a translation key for its title and a list of question and
 * answer key pairs, so every piece of FAQ text is kept as a KeyTranslation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.UI
{
[System.Serializable]
public class FAQDataNode
{
    public KeyTranslation QuestionTranslationKey;
    public KeyTranslation AnswerTranslationKey;


    public FAQDataNode(KeyTranslation question, KeyTranslation answer)
    {
        QuestionTranslationKey = question;
        AnswerTranslationKey = answer;
    }
}

[System.Serializable]
public class FAQDataSection
{

    public KeyTranslation SectionTranslationKey;
    [SerializeField]
    private List<FAQDataNode> faqDataNodesList;

    public FAQDataSection(KeyTranslation sectionName, List<FAQDataNode> faqDatanodes)
    {
        SectionTranslationKey = sectionName;
        faqDataNodesList = faqDatanodes;
    }

    [SerializeField]
    public List<FAQDataNode> FAQDataNodesList => faqDataNodesList;
}

[System.Serializable]
[CreateAssetMenu(fileName = "FAQData", menuName = "FAQData")]
public class FAQData : ScriptableObject
{
    [SerializeField]
    private List<FAQDataSection> faqDataSectionList;


    [SerializeField]
    public List<FAQDataSection> FaqDataSectionList => faqDataSectionList;
}
}
