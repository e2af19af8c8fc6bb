/// <summary>
/// Blends the colour of its Text: a Text is a Graphic, so UIColorAction does it.
/// </summary>
public class UITextColorAction : UIColorAction
{
}
