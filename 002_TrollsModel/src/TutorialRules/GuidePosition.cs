/*
 * Four corner positions for a tutorial guide, with BottomLeft as 0.
 */
namespace TrollsModel.TutorialRules
{
    public enum GuidePosition
    {
        BottomLeft,
        TopLeft,
        BottomRight,
        TopRight
    }
}
