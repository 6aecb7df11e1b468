namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;
    using System.Linq;
    using Core.Events;
    using UI;

    /// <summary>
    /// The keyframes of one animatable in a clip, kept in frame order. Adding, changing and
    /// removing keyframes tells the views.
    /// </summary>
    public abstract class BotAnimationTrack
    {
        public List<BotKeyframe> keyframes { get; private set; } = new List<BotKeyframe>();
        public BotAnimationClip parentClip { get; private set; }
        public IAnimatable animatable { get; private set; }

        protected BotAnimationTrack(IAnimatable animatable, BotAnimationClip parentClip)
        {
            this.animatable = animatable;
            this.parentClip = parentClip;
        }

        public IAnimatableDriver GetAnimatableDriver()
        {
            return animatable.GetAnimatableDriver();
        }

        /// <summary>
        /// What the track asks of its driver at that time; null when it asks nothing.
        /// </summary>
        public abstract IAnimatableDriverTarget GetTargetForPlaytime(float playtimeInSeconds);

        public virtual bool IsGraphable()
        {
            return false;
        }

        public void AddKeyframes(List<BotKeyframe> keyframesToAdd)
        {
            foreach (BotKeyframe keyframe in keyframesToAdd)
            {
                keyframe.animationTrack = this;
                keyframes.Add(keyframe);
            }
            SortKeyframes();
            EventsManager.Instance.SendEvent(new UIEvent_AnimationKeyframesAddedToTrack(this, keyframesToAdd));
        }

        public void RemoveKeyframes(List<BotKeyframe> keyframesToRemove)
        {
            foreach (BotKeyframe keyframe in keyframesToRemove)
            {
                keyframes.Remove(keyframe);
            }
            SortKeyframes();
            EventsManager.Instance.SendEvent(new UIEvent_AnimationKeyframesRemovedFromTrack(this, keyframesToRemove));
        }

        /// <summary>
        /// Replaces the keyframes from startFrame to endFrame with the recorded ones. The returned
        /// step, already done, undoes and redoes that.
        /// </summary>
        public MultipleCommandWrapper InsertRecordedKeyframes(int startFrame, int endFrame, List<BotKeyframe> recordedKeyframes)
        {
            List<ICommandState> commandStates = new List<ICommandState>();
            List<BotKeyframe> replacedKeyframes = keyframes.FindAll(keyframe => keyframe.Frame >= startFrame && keyframe.Frame <= endFrame);
            if (replacedKeyframes.Count > 0)
            {
                RemoveKeyframes(replacedKeyframes);
                commandStates.Add(new KeyframesAddedOrRemovedCommandState(this, replacedKeyframes, false));
            }
            AddKeyframes(recordedKeyframes);
            commandStates.Add(new KeyframesAddedOrRemovedCommandState(this, recordedKeyframes, true));
            return new MultipleCommandWrapper(commandStates, "Insert Recorded Keyframes");
        }

        /// <summary>
        /// Called after keyframe values were edited: restores frame order and tells the views.
        /// </summary>
        public void KeyframesChanged()
        {
            SortKeyframes();
            EventsManager.Instance.SendEvent(new UIEvent_AnimationKeyframesChanged(this));
        }

        /// <summary>
        /// A stable sort, so keyframes meeting on one frame while dragged keep their order.
        /// </summary>
        protected virtual void SortKeyframes()
        {
            List<BotKeyframe> sorted = keyframes.OrderBy(keyframe => keyframe.Frame).ToList();
            keyframes.Clear();
            keyframes.AddRange(sorted);
        }

        public BotKeyframe GetKeyframeAfterKeyframe(BotKeyframe keyframe)
        {
            int index = keyframes.IndexOf(keyframe);
            return index >= 0 && index + 1 < keyframes.Count ? keyframes[index + 1] : null;
        }

        public BotKeyframe GetKeyframeFromFrame(int frame)
        {
            return keyframes.Find(keyframe => keyframe.Frame == frame);
        }

        public bool KeyframeIsFirstKeyframe(BotKeyframe keyframe)
        {
            return keyframes.Count > 0 && keyframes[0] == keyframe;
        }

        public bool KeyframeIsLastKeyframe(BotKeyframe keyframe)
        {
            return keyframes.Count > 0 && keyframes[keyframes.Count - 1] == keyframe;
        }

        protected float GetKeyframeTime(BotKeyframe keyframe)
        {
            return (float)keyframe.Frame / parentClip.FPS;
        }
    }
}
