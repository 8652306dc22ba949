/*
 * Section button type that adds a settable KnowledgePage reference to KnowledgeButton.
 */
namespace KnowlageBase
{
    using UnityEngine;

    public class KnowledgeSectionButton : KnowledgeButton
    {
        private KnowledgePage knowledgePage;

        public KnowledgePage KnowledgePage { get => knowledgePage; set => knowledgePage = value; }
    }
}
