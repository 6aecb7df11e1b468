namespace JalveVio.Bottango.Articulation
{
    using KeyframeValues = (int frame, float movement, Tangent inTangent, Tangent outTangent, MovementKeyframe.KeyframeHandleType handleType);

    /// <summary>
    /// One keyframe's frame, and a movement keyframe's movement, tangents and handle type, as they
    /// were when this was made and as RecordNewValues found them after the edit.
    /// </summary>
    public class KeyframeEditedCommandState : ICommandState
    {
        private readonly BotKeyframe keyframe;
        private readonly KeyframeValues oldValues;
        private KeyframeValues newValues;

        public KeyframeEditedCommandState(BotKeyframe keyframe)
        {
            this.keyframe = keyframe;
            oldValues = newValues = ReadValues();
        }

        public BotKeyframe GetKeyframe()
        {
            return keyframe;
        }

        /// <summary>
        /// Takes the keyframe's values as the edited ones; false when nothing changed.
        /// </summary>
        public bool RecordNewValues()
        {
            newValues = ReadValues();
            return !newValues.Equals(oldValues);
        }

        public void Apply()
        {
            WriteValues(newValues);
        }

        public void Revert()
        {
            WriteValues(oldValues);
        }

        private KeyframeValues ReadValues()
        {
            MovementKeyframe movementKeyframe = keyframe as MovementKeyframe;
            if (movementKeyframe == null)
            {
                return (keyframe.Frame, 0f, default, default, default);
            }
            return (keyframe.Frame, movementKeyframe.Movement, movementKeyframe.InTangent, movementKeyframe.OutTangent, movementKeyframe.HandleType);
        }

        private void WriteValues(KeyframeValues values)
        {
            keyframe.Frame = values.frame;
            if (keyframe is MovementKeyframe movementKeyframe)
            {
                movementKeyframe.Movement = values.movement;
                movementKeyframe.InTangent = values.inTangent;
                movementKeyframe.OutTangent = values.outTangent;
                movementKeyframe.HandleType = values.handleType;
            }
            keyframe.animationTrack.KeyframesChanged();
        }
    }
}
