/*
 * Keeps one AnimationKeyframeView for each BotKeyframe of the selected animation clip that should
 * be drawn, and creates, removes, recolors, revalidates and repositions those views as UI and undo
 * events arrive. Subclasses choose which tracks are drawn (GetTracksToDraw), place the views
 * (UpdateKeyframePositions) and react to solo changes; this base class routes events to them.
 * Configure must run first, because it registers for events and selection changes; HandleDestroy
 * undoes that registration. HandleSetActive and HandleSetInactive wake and sleep the views. Reset
 * destroys all views and sets midReset, which mutes zoom handling until DrawSelectedAnimation
 * clears it.
 */
namespace JalveVio.Bottango.UI
{
    using Articulation;
    using Core.Events;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public abstract class AnimationKeyframesView : MonoBehaviour, IEventResponder
    {
        /// <summary>
        /// When true, only movement tracks get views in CreateKeyframeViews, and audio tracks are
        /// left out of full position updates.
        /// </summary>
        [SerializeField] protected bool renderMovementOnly = true;
        [SerializeField] protected ScrollRect scrollRect;
        [SerializeField] protected TimeStampView timeStampView;
        /// <summary>
        /// These templates stay inactive between creations and are only switched on briefly while
        /// CreateKeyframeViews clones them.
        /// </summary>
        [SerializeField] protected AnimationKeyframeView keyframeViewTemplate;
        [SerializeField] protected AnimationKeyframeView keyframeViewTemplateAudio;
        [SerializeField] protected AnimationKeyframeView keyframeViewTemplateOnOff;
        [SerializeField] protected AnimationKeyframeView keyframeViewTemplateTrigger;
        [SerializeField] protected AnimationTracksView tracksView;
        [SerializeField] protected AnimationPanel animationPanel;
        [SerializeField] protected AnimationTrackColors colors;
        [SerializeField] protected Transform keyframeSpawnParent;
        [SerializeField] protected UIBoxSelection boxSelection;

        /// <summary>
        /// Each keyframe has at most one view, because CreateKeyframeViews checks ContainsKey
        /// before adding; GetViewForKeyframe looks views up here.
        /// </summary>
        protected Dictionary<BotKeyframe, AnimationKeyframeView> keyframeViews = new Dictionary<BotKeyframe, AnimationKeyframeView>();

        /// <summary>
        /// True between HandleSetActive and HandleSetInactive; views created while it is false are
        /// not awakened.
        /// </summary>
        protected bool active;
        /// <summary>
        /// Set by Reset and cleared by DrawSelectedAnimation; zoom events that arrive in between
        /// are ignored.
        /// </summary>
        protected bool midReset;

        protected abstract void UpdateKeyframePositions(Dictionary<BotAnimationTrack, List<BotKeyframe>> keyframes);
        protected abstract List<BotAnimationTrack> GetTracksToDraw();
        protected abstract void HandleSoloChanged(List<BotAnimationTrack> addedTracks, List<BotAnimationTrack> removedTracks, List<BotAnimationTrack> soloedTracks);

        /// <summary>
        /// Must be called before events are expected, because registration with EventsManager and
        /// the selection callback both happen here.
        /// </summary>
        public virtual void Configure()
        {
            boxSelection.Configure(StudioSelectionManager.Instance.KeyframeSelectionSet);
            EventsManager.Instance.RegisterResponder(this, true);
            StudioSelectionManager.Instance.KeyframeSelectionSet.onSelectionChanged += HandleKeyframeSelectionChanged;
        }

        public virtual void HandleEvent(BaseEvent baseEvent)
        {
            if (baseEvent is UIEvent_AnimationTimeFrameZoomChanged)
            {
                if (midReset)
                    return;
                else
                {
                    // If the scroll matchers have not finished, the scroll update waits for their
                    // completion event. UpdateScrollPosition then unsubscribes itself, so it runs
                    // once per wait.
                    if (ScrollListMatcherOrchestrator.instance.MatchersComplete)
                    {
                        UpdateScrollPosition();
                    }
                    else
                    {
                        ScrollListMatcherOrchestrator.OnAllMatchersComplete += UpdateScrollPosition;
                    }
                }
            }
            else if (baseEvent is UIEvent_AnimationKeyframesChanged keyframesChanged)
            {
                // Only changes to the selected clip's drawn tracks matter. After that track is
                // repositioned, every on/off keyframe view is recolored, on any track.
                if (keyframesChanged.animationTrack.parentClip == AnimationManager.Instance.selectedAnimationClip && ShouldDrawTrack(keyframesChanged.animationTrack))
                {
                    UpdateTrackKeyframePositions(keyframesChanged.animationTrack);
                    
                    foreach(BotKeyframe keyframe in keyframeViews.Keys)
                    {
                        if(keyframe is OnOffKeyframe)
                        {
                            keyframeViews[keyframe].UpdateColor();
                        }
                    }
                }
            }
            else if (baseEvent is UIEvent_AnimationKeyframesAddedToTrack keyframesAddedToTrackEvent)
            {
                // A view is only created when the track belongs to the selected clip, passes the
                // movement-only filter and is currently drawn.
                if (keyframesAddedToTrackEvent.animationTrack.parentClip == AnimationManager.Instance.selectedAnimationClip &&
                    (!renderMovementOnly || keyframesAddedToTrackEvent.animationTrack is MovementAnimationTrack) &&
                    ShouldDrawTrack(keyframesAddedToTrackEvent.animationTrack))
                {
                    CreateKeyframeViews(keyframesAddedToTrackEvent.animationTrack, keyframesAddedToTrackEvent.keyframesAdded);
                    UpdateTrackKeyframePositions(keyframesAddedToTrackEvent.animationTrack);
                }
            }
            else if (baseEvent is UIEvent_AnimationKeyframesRemovedFromTrack keyframesRemovedFromTrackEvent)
            {
                // This step does not check whether the track is drawn, because RemoveKeyframeViews
                // skips keyframes that have no view.
                if (keyframesRemovedFromTrackEvent.animationTrack.parentClip == AnimationManager.Instance.selectedAnimationClip)
                {
                    RemoveKeyframeViews(keyframesRemovedFromTrackEvent.animationTrack, keyframesRemovedFromTrackEvent.keyframesRemoved);
                }
            }
            else if (baseEvent is UIEvent_SoloTrackSelectionChanged soloTrackSelection)
            {
                HandleSoloChanged(soloTrackSelection.addedTracks, soloTrackSelection.removedTracks, soloTrackSelection.currentTracks);
            }
            else if (baseEvent is UIEvent_UndoStackChanged undoStackChanged)
            {
                // Undo and redo of keyframe edits reposition everything, except for a
                // completeChange stack change.
                if (StudioUndo.CommandStateIsOrContainsType<KeyframeEditedCommandState>(undoStackChanged.commandState) &&
                    undoStackChanged.stackChangeType != UIEvent_UndoStackChanged.StackChangeType.completeChange)
                {
                    UpdateAllKeyframePositions();
                }
                if ((StudioUndo.CommandStateIsOrContainsType<AnimationTracksRemovedCommandState>(undoStackChanged.commandState) ||
                    StudioUndo.CommandStateIsOrContainsType<AnimationTrackAddedCommandState>(undoStackChanged.commandState) ||
                    StudioUndo.CommandStateIsOrContainsType<AnimationTracksIndexesChangedCommandState>(undoStackChanged.commandState)) &&
                    undoStackChanged.stackChangeType != UIEvent_UndoStackChanged.StackChangeType.completeChange)
                {
                    foreach(BotKeyframe keyframe in keyframeViews.Keys)
                    {
                        keyframeViews[keyframe].UpdateColor();
                    }
                }
            }
            else if (baseEvent is UIEvent_AnimationTrackCreated)
            {
                // The list of invalid tracks is computed once and shared by all views, instead of
                // once per keyframe.
                List<BotAnimationTrack> invalidTracks = AnimationManager.Instance.selectedAnimationClip.GetInvalidAnimationTracks();

                //force refresh on all the keyframes
                foreach (BotKeyframe keyframe in keyframeViews.Keys)
                {
                    keyframeViews[keyframe].UpdateColor();
                    keyframeViews[keyframe].UpdateValid(invalidTracks);
                }
            }
            else if (baseEvent is UIEvent_AnimationTracksIndexesChanged)
            {
                //force refresh on all the keyframes
                foreach (BotKeyframe keyframe in keyframeViews.Keys)
                {
                    keyframeViews[keyframe].UpdateColor();
                }
            }
            else if (baseEvent is UIEvent_AnimationTracksRemoved tracksRemoved)
            {
                List<BotAnimationTrack> invalidTracks = AnimationManager.Instance.selectedAnimationClip.GetInvalidAnimationTracks();

                //force refresh on all the keyframes
                foreach (BotKeyframe keyframe in keyframeViews.Keys)
                {
                    // Views on removed tracks are not recolored, but every view still gets its
                    // validity refreshed.
                    if (!tracksRemoved.animationTracks.Contains(keyframe.animationTrack))
                    {
                        keyframeViews[keyframe].UpdateColor();
                    }
                    keyframeViews[keyframe].UpdateValid(invalidTracks);
                }
            }
            else if (baseEvent is UIEvent_AnimationTrackExpansionChanged animationTrackExpansionChanged)
            {
                foreach (BotKeyframe keyframe in keyframeViews.Keys)
                {
                    // Only audio keyframe views on the track whose expansion changed get the new
                    // expanded state.
                    if (keyframe is AudioKeyframe audioKeyframe && animationTrackExpansionChanged.targetTrack == keyframe.animationTrack)
                    {
                        keyframeViews[audioKeyframe].SetExpanded(animationTrackExpansionChanged.isExpanded);
                    }
                }
            }
        }

        public virtual void HandleSetActive()
        {
            // The flag is set before the refresh, so keyframes created during the update are
            // awakened too.
            active = true;
            foreach (AnimationKeyframeView keyframeView in keyframeViews.Values)
            {
                keyframeView.Awaken();
            }
            UpdateEverything();
        }

        public virtual void HandleSetInactive()
        {
            // The views are put to sleep before the flag is cleared.
            foreach (AnimationKeyframeView keyframeView in keyframeViews.Values)
            {
                keyframeView.Sleep();
            }
            active = false;
        }

        /// <summary>
        /// Tears down the views and every subscription made in Configure or HandleEvent. The
        /// managers are checked for null so teardown does not fail when they are already gone.
        /// </summary>
        public virtual void HandleDestroy()
        {
            foreach (AnimationKeyframeView keyframeView in keyframeViews.Values)
            {
                keyframeView.Destroy();
            }

            ScrollListMatcherOrchestrator.OnAllMatchersComplete -= UpdateScrollPosition;

            if (EventsManager.Instance != null)
                EventsManager.Instance.RegisterResponder(this, false);

            if (StudioSelectionManager.Instance != null)
            {
                StudioSelectionManager.Instance.KeyframeSelectionSet.onSelectionChanged -= HandleKeyframeSelectionChanged;
            }
        }

        /// <summary>
        /// The views are copied into a list before they are destroyed, and the dictionary is then
        /// replaced with a new one. midReset stays true until DrawSelectedAnimation is called.
        /// </summary>
        public virtual void Reset()
        {
            midReset = true;

            List<AnimationKeyframeView> keyframesToDestroy = new List<AnimationKeyframeView>();
            foreach (var keyframePair in keyframeViews)
            {
                keyframesToDestroy.Add(keyframePair.Value);
            }

            for (int i = 0; i < keyframesToDestroy.Count; i++)
            {
                keyframesToDestroy[i].Destroy();
                Destroy(keyframesToDestroy[i].gameObject);
            }

            keyframeViews = new Dictionary<BotKeyframe, AnimationKeyframeView>();
        }

        public virtual void DrawSelectedAnimation()
        {
            midReset = false;
        }

        public virtual void UpdateEverything()
        {
            UpdateAllKeyframePositions();
        }

        /// <summary>
        /// Builds views for keyframes that do not have one yet, and returns early if the track is
        /// not drawn. Instantiate copies a template's active state, so the templates are switched
        /// on here and off again at the end, which makes the clones active while the templates stay
        /// hidden.
        /// </summary>
        protected virtual void CreateKeyframeViews(BotAnimationTrack animationTrack, List<BotKeyframe> keyframes)
        {
            if (!ShouldDrawTrack(animationTrack))
            {
                return;
            }

            if(keyframeViewTemplateAudio != null)
                keyframeViewTemplateAudio.gameObject.SetActive(true);
            if (keyframeViewTemplateOnOff != null)
                keyframeViewTemplateOnOff.gameObject.SetActive(true);
            if (keyframeViewTemplateTrigger != null)
                keyframeViewTemplateTrigger.gameObject.SetActive(true);
            if (keyframeViewTemplate != null)
                keyframeViewTemplate.gameObject.SetActive(true);
            
            // Each new view gets its validity set from this list as soon as it is created.
            List<BotAnimationTrack> invalidTracks = AnimationManager.Instance.selectedAnimationClip.GetInvalidAnimationTracks();

            foreach (BotKeyframe keyframe in keyframes)
            {
                if (!keyframeViews.ContainsKey(keyframe))
                {
                    GameObject templateToUse = null;
                    // Movement tracks always use the default template. Other tracks are skipped
                    // when renderMovementOnly is set; otherwise the template is picked by track
                    // type. Dimensional tracks get no view, and any other type is logged as an
                    // error and skipped.
                    if (animationTrack is MovementAnimationTrack)
                    {
                        templateToUse = keyframeViewTemplate.gameObject;
                    }
                    else
                    {
                        if (renderMovementOnly)
                            continue;

                        if (animationTrack is AudioAnimationTrack)
                        {
                            templateToUse = keyframeViewTemplateAudio.gameObject;
                        }
                        else if (animationTrack is OnOffAnimationTrack)
                        {
                            templateToUse = keyframeViewTemplateOnOff.gameObject;
                        }
                        else if (animationTrack is TriggerAnimationTrack)
                        {
                            templateToUse = keyframeViewTemplateTrigger.gameObject;
                        }
                        else if (animationTrack is DimensionalAnimationTrack)
                        {
                            continue;
                        }
                        else
                        {
                            Debug.LogError("Unsupported animation track type");
                            continue;
                        }
                    }
                    // The clone is placed under keyframeSpawnParent, then configured and
                    // validated. It is awakened only if the panel is active, and only then added
                    // to the dictionary.
                    AnimationKeyframeView keyframeView = Instantiate(templateToUse, keyframeSpawnParent).GetComponent<AnimationKeyframeView>();

                    keyframeView.Configure(keyframe);
                    keyframeView.UpdateValid(invalidTracks);
                    if(active)
                        keyframeView.Awaken();
                    keyframeViews.Add(keyframe, keyframeView);
                }
            }
            if (keyframeViewTemplateAudio != null)
                keyframeViewTemplateAudio.gameObject.SetActive(false);
            if (keyframeViewTemplateOnOff != null)
                keyframeViewTemplateOnOff.gameObject.SetActive(false);
            if (keyframeViewTemplateTrigger != null)
                keyframeViewTemplateTrigger.gameObject.SetActive(false);
            if (keyframeViewTemplate != null)
                keyframeViewTemplate.gameObject.SetActive(false);
        }

        /// <summary>
        /// Keyframes without a view are ignored. For each one found, the view's own Destroy runs
        /// before its GameObject is destroyed and its entry is removed.
        /// </summary>
        protected virtual void RemoveKeyframeViews(BotAnimationTrack animationTrack, List<BotKeyframe> keyframes)
        {
            foreach (BotKeyframe keyframe in keyframes)
            {
                if (keyframeViews.ContainsKey(keyframe))
                {
                    keyframeViews[keyframe].Destroy();
                    Destroy(keyframeViews[keyframe].gameObject);
                    keyframeViews.Remove(keyframe);
                }
            }
        }

        /// <summary>
        /// An empty hook that subclasses override to follow keyframe selection.
        /// </summary>
        protected virtual void HandleKeyframeSelectionChanged(List<ISelectable> selectedItems, List<ISelectable> newlySelected, List<ISelectable> unselected)
        {
            //no action
        }

        /// <summary>
        /// A click on empty viewport space clears the keyframe, part, track and maker selections,
        /// and also clears the soloed tracks.
        /// </summary>
        public virtual void HandleViewportClick()
        {
            StudioSelectionManager.Instance.KeyframeSelectionSet.ClearSelection();
            StudioSelectionManager.Instance.PartSelectionSet.ClearSelection();
            StudioSelectionManager.Instance.AnimationTrackSelectionSet.ClearSelection();
            StudioSelectionManager.Instance.AnimationMakerSelectionSet.ClearSelection();

            AnimationManager.Instance.soloTracks.Clear();
        }

        protected virtual void UpdateScrollPosition()
        {
            // Only the horizontal position follows the selected frame's normalized position; the
            // vertical scroll is kept.
            scrollRect.normalizedPosition = new Vector2(
                timeStampView.GetNormalizedPositionOfFrame(AnimationManager.Instance.SelectedFrame),
                scrollRect.normalizedPosition.y);

            // Unsubscribing here makes the completion callback one-shot. The matchers are then
            // re-evaluated before the views are repositioned.
            ScrollListMatcherOrchestrator.OnAllMatchersComplete -= UpdateScrollPosition;
            ScrollListMatcherOrchestrator.instance.ForceReevaluate(true);
            UpdateAllKeyframePositions();
        }

        public virtual void HandleTracksIndexesChanged()
        {
            UpdateAllKeyframePositions();
        }

        public virtual void HandleTrackAdded(BotAnimationTrack track)
        {
            if(ShouldDrawTrack(track))
                HandleDrawnTracksChanged(new List<BotAnimationTrack>() { track }, new List<BotAnimationTrack>());
        }

        /// <summary>
        /// There is no ShouldDrawTrack check here, because removed tracks may no longer be in the
        /// drawn set.
        /// </summary>
        public virtual void HandleTracksRemoved(List<BotAnimationTrack> tracks)
        {
            HandleDrawnTracksChanged(new List<BotAnimationTrack>(), tracks);
        }

        public AnimationKeyframeView GetViewForKeyframe(BotKeyframe keyframe)
        {
            // Throws KeyNotFoundException when the keyframe has no view, for example one on a
            // track that is not drawn.
            return keyframeViews[keyframe];
        }

        protected virtual void UpdateAllKeyframePositions()
        {
            Dictionary<BotAnimationTrack, List<BotKeyframe>> keyframesOnDesiredTracks = new Dictionary<BotAnimationTrack, List<BotKeyframe>>();

            foreach (BotAnimationTrack track in GetTracksToDraw())
            {
                // With renderMovementOnly set, audio tracks are left out of the position update.
                if(!renderMovementOnly || (track is not AudioAnimationTrack))
                    keyframesOnDesiredTracks.Add(track, track.keyframes);
            }

            UpdateKeyframePositions(keyframesOnDesiredTracks);
        }

        /// <summary>
        /// Repositions a single track by passing a one-entry dictionary to the same abstract
        /// method.
        /// </summary>
        protected virtual void UpdateTrackKeyframePositions(BotAnimationTrack animationTrack)
        {
            Dictionary<BotAnimationTrack, List<BotKeyframe>>  keyframesOnDesiredTracks = new Dictionary<BotAnimationTrack, List<BotKeyframe>>();
            keyframesOnDesiredTracks.Add(animationTrack, animationTrack.keyframes);

            UpdateKeyframePositions(keyframesOnDesiredTracks);
        }

        protected virtual bool ShouldDrawTrack(BotAnimationTrack track)
        {
            // GetTracksToDraw is called on every check, so each call searches the current drawn
            // list.
            return GetTracksToDraw().Contains(track);
        }

        protected List<BotAnimationTrack> GetSoloedTracks()
        {
            return AnimationManager.Instance.soloTracks.soloedTracks;
        }

        /// <summary>
        /// Views are removed before new ones are added, and then all positions are recomputed. When
        /// renderMovementOnly is set, only graphable tracks are handled, and added tracks must also
        /// pass ShouldDrawTrack.
        /// </summary>
        protected virtual void HandleDrawnTracksChanged(List<BotAnimationTrack> addedTracks, List<BotAnimationTrack> removedTracks)
        {
            foreach (BotAnimationTrack track in removedTracks)
            {
                if (track.IsGraphable() || !renderMovementOnly)
                {
                    RemoveKeyframeViews(track, track.keyframes);
                }
            }

            foreach (BotAnimationTrack track in addedTracks)
            {
                if (track.IsGraphable() || !renderMovementOnly)
                {
                    if (ShouldDrawTrack(track))
                    {
                        CreateKeyframeViews(track, track.keyframes);
                    }
                }
            }

            UpdateAllKeyframePositions();
        }
    }
}
