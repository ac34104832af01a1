/*
 * Opens the translation tip window by instantiating the TanslationTip prefab loaded through
 * JResource.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using JEngine.Core;

public class OpenLanguageSetting : MonoBehaviour
{
    public void Open()
    {
        TranslationTipsController tranlate = GameObject.Instantiate(JResource.LoadRes<GameObject>("TanslationTip.prefab")).GetComponent<TranslationTipsController>();
    }
}
