/*
 * Animates TextMeshPro text in three modes: typing out a message two tokens per frame, deleting
 * the existing text from the end, or overwriting the existing characters one per frame. Each Init
 * method starts its mode as a coroutine. When the mode ends, it calls listener.OnPrintFinished if
 * a listener is set and then destroys this component. For typing, PreProcessMessage first swaps
 * color tags for short markers so that PrintHelper can emit each whole tag in one step.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Utils
{
    public class TextPrinter : MonoBehaviour
    {
        public IPrinter listener;

        private TextMeshProUGUI targetTextMesh;
        private int printLettersAtOnce = 2;
        private Dictionary<string, string> markerDict;
        private string messageToDisplay;
        private int start;
        private int end;

        public void InitPrint(TextMeshProUGUI targetTextMesh, string message, IPrinter listener)
        {
            this.targetTextMesh = targetTextMesh;
            this.messageToDisplay = message;
            this.listener = listener;

            PreProcessMessage();
            StartCoroutine(StartPrintingCoroutine());
        }

        public void InitUnprint(TextMeshProUGUI targetTextMesh, IPrinter listener)
        {
            this.targetTextMesh = targetTextMesh;
            this.listener = listener;

            StartCoroutine(UnprintMessageCoroutine());
        }

        public void InitReplacement(TextMeshProUGUI targetTextMesh, string message, IPrinter listener)
        {
            this.targetTextMesh = targetTextMesh;
            this.listener = listener;
            this.messageToDisplay = message;

            StartCoroutine(StartReplacingCoroutine());
        }

        /// <summary>
        /// For example, "a&lt;color=red&gt;b&lt;/color&gt;" becomes "a$0b#" with markerDict["$0"] =
        /// "&lt;color=red&gt;". Replace substitutes every identical tag at once, so repeated
        /// identical tags share one marker.
        /// </summary>
        protected void PreProcessMessage()
        {
            int prevIndex = 0;
            markerDict = new Dictionary<string, string>();

            while (messageToDisplay.Contains("<color"))
            {
                start = messageToDisplay.IndexOf("<color", prevIndex);
                end = messageToDisplay.IndexOf(">", start);

                prevIndex = start;

                string temp = messageToDisplay.Substring(start, end - start + 1);
                string newMarker = "$" + markerDict.Count.ToString();

                markerDict.Add(newMarker, temp);

                messageToDisplay = messageToDisplay.Replace(temp, newMarker);
                messageToDisplay = messageToDisplay.Replace("</color>", "#");
            }
        }

        /// <summary>
        /// Consumes one token from the front of the list. A '#' emits a closing tag, a '$' takes
        /// the next character with it to look up the saved opening tag, and anything else is
        /// emitted as one literal character.
        /// </summary>
        public void PrintHelper(List<char> array)
        {
            if (array[0].ToString().Equals("#"))
            {
                targetTextMesh.text += "</color>";

                array.RemoveAt(0);
            }
            else if (array[0].ToString().Equals("$"))
            {
                targetTextMesh.text += markerDict[array[0].ToString() + array[1].ToString()];

                array.RemoveRange(0, 2);
            }
            else
            {
                targetTextMesh.text += array[0].ToString();

                array.RemoveAt(0);
            }
        }

        private IEnumerator StartPrintingCoroutine()
        {
            targetTextMesh.text = string.Empty;

            List<char> charArray = new List<char>(messageToDisplay.ToCharArray());

            // Each pass prints printLettersAtOnce tokens and then waits a frame. A marker counts
            // as one token even though it removes two characters.
            while (charArray.Count >= printLettersAtOnce)
            {
                for (int i = 0; i < printLettersAtOnce; i++)
                {
                    PrintHelper(charArray);
                }

                yield return null;
            }

            // Fewer than printLettersAtOnce characters remain here, so the tail is printed in this
            // final step.
            int remainingCount = charArray.Count;

            //Print Remaining On Line
            if (remainingCount != 0)
            {
                for (int i = 0; i < remainingCount; i++)
                {
                    PrintHelper(charArray);
                }
            }

            if(listener != null)
            {
                listener.OnPrintFinished();
            }

            Destroy(this);
        }

        /// <summary>
        /// Removes three characters per frame from the end. If that window holds '&gt;' while the
        /// text still contains "&lt;color", the window widens leftward until it includes
        /// "&lt;color". For example, "a&lt;color=red&gt;bc&lt;/color&gt;" loses the whole colored
        /// span in one frame and leaves "a".
        /// </summary>
        private IEnumerator UnprintMessageCoroutine()
        {
            int startString = 3;

            while(targetTextMesh.text.Length > 0)
            {
                startString = 3;

                if(targetTextMesh.text.Length >= startString)
                {
                    string nextText = targetTextMesh.text.Substring(targetTextMesh.text.Length - startString, startString);

                    if (nextText.Contains(">") && targetTextMesh.text.Contains("<color"))
                    {
                        while (!nextText.Contains("<color"))
                        {
                            startString++;
                            nextText = targetTextMesh.text.Substring(targetTextMesh.text.Length - startString, startString);
                        }
                    }

                    targetTextMesh.text = targetTextMesh.text.Remove(targetTextMesh.text.Length - startString, startString);
                }
                else
                {
                    // Text shorter than three characters loses one character per frame.
                    targetTextMesh.text = targetTextMesh.text.Remove(targetTextMesh.text.Length - 1);
                }

                yield return null;
            }

            if(listener != null)
            {
                listener.OnPrintFinished();
            }

            Destroy(this);
        }

        private IEnumerator StartReplacingCoroutine()
        {
            // The length of the current text sets how many characters are replaced; characters of
            // messageToDisplay beyond that length are not written.
            char[] tempString = targetTextMesh.text.ToCharArray();

            for (int i = 0; i < tempString.Length; i++)
            {
                tempString[i] = messageToDisplay[i];

                targetTextMesh.text = TMPro_ExtensionMethods.ArrayToString(tempString);

                yield return null;
            }

            if(listener != null)
            {
                listener.OnPrintFinished();
            }

            Destroy(this);
        }
    }
}
