/*
 * Stops a UI Text from wrapping at spaces: whenever its vertices are marked dirty, every plain
 * space is replaced with U+00A0.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class NonBreakingSpaceTextComponent : MonoBehaviour
{
    protected Text text;
    public static readonly string no_breaking_space = "\u00A0";

    void Awake()
    {
        this.text = this.GetComponent<Text>();
        this.text.RegisterDirtyVerticesCallback(new UnityEngine.Events.UnityAction(this.OnTextChange));
    }

    public void OnTextChange()
    {
        // After the replacement the text has no plain spaces, so the callback the new text
        // triggers finds nothing to change and stops.
        if (this.text.text.Contains(" "))
            this.text.text = this.text.text.Replace(" ", NonBreakingSpaceTextComponent.no_breaking_space);
    }
}
