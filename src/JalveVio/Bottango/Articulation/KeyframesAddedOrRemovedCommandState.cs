namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;

    /// <summary>
    /// Keyframes added to or removed from a track. Made once that is done: undo does the
    /// opposite, redo does it again.
    /// </summary>
    public class KeyframesAddedOrRemovedCommandState : ICommandState
    {
        private readonly BotAnimationTrack track;
        private readonly List<BotKeyframe> keyframes;
        private readonly bool added;

        public KeyframesAddedOrRemovedCommandState(BotAnimationTrack track, List<BotKeyframe> keyframes, bool added)
        {
            this.track = track;
            this.keyframes = keyframes;
            this.added = added;
        }

        public void Apply()
        {
            Change(added);
        }

        public void Revert()
        {
            Change(!added);
        }

        private void Change(bool add)
        {
            if (add)
            {
                track.AddKeyframes(keyframes);
            }
            else
            {
                track.RemoveKeyframes(keyframes);
            }
        }
    }
}
