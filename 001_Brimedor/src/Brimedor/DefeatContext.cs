namespace Brimedor {
    /// <summary>
    /// What the defeat panel is opened with; a lost level carries nothing more to show.
    /// </summary>
    public class DefeatContext {
    }
}
