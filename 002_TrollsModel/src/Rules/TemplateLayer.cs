/*
 * Four template layers, Zone through Tweak, valued 0 to 3 by declaration order.
 */
namespace TrollsModel.Rules
{
    public enum TemplateLayer
    {
        Zone, Mode, Tile, Tweak,
    }
}
