/*
 * Dialogue data: a music audio name and an ordered list of bubbles, each naming a speaking unit
 * and a facing side.
 */
using System.Collections.Generic;
using TrollsModel;
using UnityEngine;


[System.Serializable]
public class DialogueBubble
{
    [SerializeField]
    private UnitDesc unitDesc;

    [SerializeField]
    private Facing side;

    public UnitDesc UnitDesc
    {
        get { return unitDesc; }
        set { unitDesc = value; }
    }

    public Facing Side
    {
        get { return side; }
        set { side = value; }
    }

    public override string ToString()
    {
        return UnitDesc + "_" + Side;
    }
}

public class DialogueDesc : Desc
{
    [SerializeField]
    [Audio]
    private string music;

    [SerializeField]
    private List<DialogueBubble> bubbles;

    [SerializeField]
    public string Music
    {
        get { return music; }
        set { music = value; }
    }

    public List<DialogueBubble> Bubbles
    {
        get { return bubbles; }
        set { bubbles = value; }
    }

    /// <summary>
    /// Builds the text key for one bubble from the descriptor Name and the bubble index; for
    /// example, the name Intro with index 2 gives Dialogue.Intro_2.Text.
    /// </summary>
    public string TextKey(int index)
    {
        return "Dialogue." + Name + "_" + index + ".Text";
    }
}
