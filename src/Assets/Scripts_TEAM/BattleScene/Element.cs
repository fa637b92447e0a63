/// <summary>
/// The kind of a skill: Physical hits with attack, Magic with magic, Heal restores HP.
/// </summary>
public enum Element
{
    Physical,
    Magic,
    Heal
}
