// Stand-in for ClockStone Audio Toolkit's AudioItem: an audio cue's volume.
public class AudioItem
{
	public float Volume = 1f;
}
