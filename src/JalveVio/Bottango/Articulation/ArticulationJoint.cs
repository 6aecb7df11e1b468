namespace JalveVio.Bottango.Articulation
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using UnityEngine;

    /// <summary>
    /// A joint turning between offsetMin and offsetMax degrees, driven by a normalized movement and
    /// optionally turned by a motor.
    /// </summary>
    public class ArticulationJoint : Part, IAnimatable
    {
        public float offsetMin = -90f;
        public float offsetMax = 90f;
        public float homeOffset;

        [JsonIgnore]
        public MotorLink motorLink { get; private set; }

        private ArticulationJointAnimatableDriver animatableDriver;

        /// <summary>
        /// The home offset as a movement within the range, clamped to it.
        /// </summary>
        public float GetHomeMovement()
        {
            return Mathf.InverseLerp(offsetMin, offsetMax, homeOffset);
        }

        /// <summary>
        /// Moves the joint's link to the given motor; null unlinks it.
        /// </summary>
        public void LinkMotor(Motor motor)
        {
            if (motorLink != null)
            {
                motorLink.motor.jointLinks.Remove(motorLink);
            }
            motorLink = motor == null ? null : new MotorLink(motor, this);
            if (motor != null)
            {
                motor.jointLinks.Add(motorLink);
            }
        }

        /// <summary>
        /// The other joints turned by the same motor.
        /// </summary>
        public List<ArticulationJoint> GetSiblings()
        {
            List<ArticulationJoint> siblings = new List<ArticulationJoint>();
            if (motorLink != null)
            {
                foreach (MotorLink link in motorLink.motor.jointLinks)
                {
                    if (link.articulationJoint != this)
                    {
                        siblings.Add(link.articulationJoint);
                    }
                }
            }
            return siblings;
        }

        public IAnimatableDriver GetAnimatableDriver()
        {
            if (animatableDriver == null)
            {
                animatableDriver = new ArticulationJointAnimatableDriver(this);
            }
            return animatableDriver;
        }

        public BotAnimationTrack CreateNewTrack(BotAnimationClip parentClip)
        {
            return new MovementAnimationTrack(this, parentClip);
        }

        public ILiveControlMap CreateNewControlMap()
        {
            ControlMap_Movement newControlMap = new ControlMap_Movement();
            newControlMap.InitAsNew(this);
            return newControlMap;
        }

        public override void AttachView(GameObject instantiatedView, PartSpawnArguments arguments)
        {
            partView = instantiatedView.AddComponent<ArticulationJointView>();
            if (Name == string.Empty)
            {
                Name = "Joint";
            }
            base.AttachView(instantiatedView, arguments);
            (partView as ArticulationJointView).HandleJointExpressed();
        }

        public override Part CreateDuplicate()
        {
            return new ArticulationJoint();
        }

        /// <summary>
        /// The copy keeps the range and home, and is turned by the same motor.
        /// </summary>
        public override void DeepCopyFieldsOntoPart(Part clone, bool rename)
        {
            base.DeepCopyFieldsOntoPart(clone, rename);
            ArticulationJoint cloneJoint = clone as ArticulationJoint;
            cloneJoint.offsetMin = offsetMin;
            cloneJoint.offsetMax = offsetMax;
            cloneJoint.homeOffset = homeOffset;
            cloneJoint.LinkMotor(motorLink == null ? null : motorLink.motor);
        }
    }
}
