// The host's part, not the game's: the button fed from a script. Each time the game asks about the button
// it takes the next character, x down and anything else up; blanks are skipped; q next in line is Escape.
using UnityEngine;

public class InputScript
{
    private readonly string text_;
    private int next_;

    public int asked { get; private set; }
    public bool ranOut { get; private set; }

    public InputScript(string text)
    {
        text_ = text;
        Engine.button = Button;
        Engine.escape = Escape;
    }

    private bool Button()
    {
        asked++;
        SkipBlanks();
        if (next_ >= text_.Length)
        {
            ranOut = true;
            return false;
        }
        return text_[next_++] == 'x';
    }

    private bool Escape()
    {
        SkipBlanks();
        if (next_ < text_.Length && text_[next_] == 'q')
        {
            next_++;
            return true;
        }
        return false;
    }

    private void SkipBlanks()
    {
        while (next_ < text_.Length && char.IsWhiteSpace(text_[next_]))
        {
            next_++;
        }
    }
}
