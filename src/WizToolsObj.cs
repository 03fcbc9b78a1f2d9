/*
 * Holds an editor-serializable snapshot of text GameObjects and the string each one showed.
 * SetUnlocalizedTexts rebuilds the whole array from a list, reading a UI Text first and otherwise
 * a TMP_Text.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

using TMPro;

public class WizToolsObj : MonoBehaviour
{
    [System.Serializable]
    public class UnlocalizedTextEntry
    {
        public GameObject gameObject;
        public string textValue;

        public UnlocalizedTextEntry(GameObject go)
        {
            gameObject = go;
            textValue = string.Empty;
        }
    }

    public UnlocalizedTextEntry[] unlocalizedTexts;

    public void SetUnlocalizedTexts(List<GameObject> texts)
    {
        List<UnlocalizedTextEntry> entries = new List<UnlocalizedTextEntry>();
        foreach (GameObject go in texts)
        {
            UnlocalizedTextEntry entry = new UnlocalizedTextEntry(go);
            Text text = go.GetComponent<Text>();
            TMP_Text tmp_text = go.GetComponent<TMP_Text>();
            // When both components exist, the UI Text wins; objects with neither keep an empty
            // string.
            if (text != null)
            {
                entry.textValue = text.text;
            }
            else if (tmp_text != null)
            {
                entry.textValue = tmp_text.text;
            }
            entries.Add(entry);
        }

        unlocalizedTexts = entries.ToArray();
    }
}
