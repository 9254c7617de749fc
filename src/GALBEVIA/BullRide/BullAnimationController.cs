/*
 * Wraps a Spine SkeletonAnimation on track 0 and turns its start, event and complete callbacks
 * into virtual hooks that carry the animation name. A "flip" event toggles horizontal mirroring,
 * which the flipped property exposes. A companion prefab, "Bull Effects/<name>_fx", supplies
 * effect skeletons: when the bull plays an animation that has the same name as an effect
 * animation, or fires an "fx:" event, a copy of the prefab is spawned beside the bull. It copies
 * the bull's speed and flip and is destroyed when it completes. Subclasses must call base.Start
 * before using the animation properties, since the skeleton is assigned there.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Spine;

namespace GALBEVIA.BullRide {
    public abstract class BullAnimationController : MonoBehaviour {

        /// <summary>
        /// Toggled only by Spine "flip" events, never set directly.
        /// </summary>
        public bool flipped {
            get { return _flipped; }
        }

        private SkeletonAnimation _skeletonAnimation;
        private GameObject _effectsPrefab;
        private List<string> _effectsNames;
        /// <summary>
        /// Effect copies still playing; the animTimeScale setter updates them and completion
        /// removes them.
        /// </summary>
        private List<SkeletonAnimation> _activeEffects;

        private bool _flipped = false;

        protected virtual void Start() {
            _skeletonAnimation = GetComponent<SkeletonAnimation>();

            // Adjust this Spine instance to be appropriately positioned on our prefabs.
            _skeletonAnimation.skeleton.x = 0f;
            _skeletonAnimation.skeleton.y = 0f;
            _skeletonAnimation.skeleton.UpdateWorldTransform();

            _skeletonAnimation.state.Start += OnSpineAnimStart;
            _skeletonAnimation.state.Event += OnSpineAnimEvent;
            _skeletonAnimation.state.Complete += OnSpineAnimComplete;
            string effectsName = _skeletonAnimation.skeletonDataAsset.name;
            // The effects name is the skeleton data asset name up to its first space, e.g. "bull
            // Data" gives "bull"; the asset name must contain a space for this call to succeed.
            effectsName = effectsName.Substring(0, effectsName.IndexOf(" "));
            _effectsNames = new List<string>();
            _activeEffects = new List<SkeletonAnimation>();
            _effectsPrefab = Resources.Load<GameObject>("Bull Effects/" + effectsName + "_fx");
            // Effect names stay empty when there is no prefab, so none of the StartEffectsAnim
            // calls, which all check this list, can run without one.
            if (_effectsPrefab != null) {
                SkeletonAnimation effectsAnim = _effectsPrefab.GetComponent<SkeletonAnimation>();
                List<Spine.Animation> animations = effectsAnim.skeletonDataAsset.GetSkeletonData(true).Animations;
                foreach (Spine.Animation animation in animations) {
                    _effectsNames.Add(animation.name);
                }
            }

            // Spine has issues handling nested state callbacks with an animation that
            // sets itself in a callback, so we have to do some gnarly checks here.
            if (_skeletonAnimation.state.GetCurrent(0) != null)
                this.OnSpineAnimStart(_skeletonAnimation.state, 0);
        }

        private void OnDestroy() {
		    // Start may not have run before destruction, so the skeleton can be missing here.
		    if (_skeletonAnimation) {
                _skeletonAnimation.state.Start -= OnSpineAnimStart;
                _skeletonAnimation.state.Event -= OnSpineAnimEvent;
                _skeletonAnimation.state.Complete -= OnSpineAnimComplete;
            }
        }

        protected virtual void OnAnimStart(string animName) {
        }

        protected virtual void OnAnimComplete(string animName) {
        }

        protected virtual void OnAnimEvent(string animName, string eventName) {
        }

        protected void StartAnim(string animName) {
            // Replaces whatever plays on track 0 with a non-looping animation; Spine's start
            // callback then reaches OnSpineAnimStart.
            _skeletonAnimation.state.SetAnimation(0, animName, false);
        }

        protected void StopAnim() {
			if (_skeletonAnimation == null)
				return;

			if (_skeletonAnimation.animation != null) {
	            _skeletonAnimation.animation.Stop();
			}
			else if (_skeletonAnimation.state != null) {
                _skeletonAnimation.state.ClearTrack(0);
            }
        }

        protected float animTime {
            get {
                // Reads track 0 directly, so it needs an animation to be playing.
                return _skeletonAnimation.state.GetCurrent(0).Time;
            }
        }

        protected float animTimeEnd {
            get {
                return _skeletonAnimation.state.GetCurrent(0).EndTime;
            }
        }

        protected float animTimeNormalized {
            get {
                TrackEntry entry = _skeletonAnimation.state.GetCurrent(0);
                // Fraction of the animation played, e.g. 0.5 s of a 2 s animation gives 0.25.
                return entry.Time / entry.EndTime;
            }
        }

        protected float animTimeScale {
            get {
                TrackEntry entry = _skeletonAnimation.state.GetCurrent(0);
                if (entry != null)
                    return entry.timeScale * _skeletonAnimation.timeScale;
                return _skeletonAnimation.timeScale;
            }
            set {
                _skeletonAnimation.timeScale = value;
                // Running effects are kept at the same speed as the bull.
                foreach (SkeletonAnimation effectsAnim in _activeEffects) {
                    effectsAnim.timeScale = value;
                }
            }
        }

        protected Color color {
            get {
                return new Color(_skeletonAnimation.skeleton.r, _skeletonAnimation.skeleton.g, _skeletonAnimation.skeleton.b, _skeletonAnimation.skeleton.a);
            }
            set {
                // Silently ignored before Start has assigned the skeleton.
                if (_skeletonAnimation == null || _skeletonAnimation.skeleton == null)
                    return;

                _skeletonAnimation.skeleton.r = value.r;
                _skeletonAnimation.skeleton.g = value.g;
                _skeletonAnimation.skeleton.b = value.b;
                _skeletonAnimation.skeleton.a = value.a;
            }
        }

        private void OnSpineAnimStart(Spine.AnimationState state, int trackIndex) {
            string animName = state.GetCurrent(trackIndex).Animation.Name;
            // A bull animation that shares its name with an effect animation spawns that effect as
            // it starts.
            if (_effectsNames.Contains(animName)) {
                StartEffectsAnim(animName);
            }
            OnAnimStart(animName);
        }

        private void OnSpineAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
            string animName = state.GetCurrent(trackIndex).Animation.Name;
            // Only looping animations restart their effect here, since the start callback already
            // spawned one for the first play.
            if (state.GetCurrent(trackIndex).Loop && _effectsNames.Contains(animName)) {
                StartEffectsAnim(animName);
            }
            OnAnimComplete(animName);
        }

        private void OnSpineAnimEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
            // Each "flip" event toggles the mirroring, so two flips restore the original facing.
            if (e.Data.Name == "flip") {
                _flipped = ! _flipped;
                _skeletonAnimation.skeleton.FlipX = _flipped;
                _skeletonAnimation.skeleton.UpdateWorldTransform();
            }
            else if (e.Data.Name.StartsWith("fx:") && _effectsNames.Contains(e.Data.Name.Substring(3))) {
                StartEffectsAnim(e.Data.Name.Substring(3));
            }

            // Subclasses see every event, including "flip" and "fx:" ones, after this class has
            // handled it.
            OnAnimEvent(state.GetCurrent(trackIndex).Animation.Name, e.Data.Name);
        }

        /// <summary>
        /// The effect copy becomes a sibling of the bull with the same local rotation and scale,
        /// placed 0.1 lower in z.
        /// </summary>
        private void StartEffectsAnim(string animName) {
            Vector3 effectsPos = gameObject.transform.localPosition;
            effectsPos.z -= 0.1f;

            GameObject effectsInstance = (GameObject)GameObject.Instantiate(_effectsPrefab);
            effectsInstance.transform.parent = gameObject.transform.parent;
            effectsInstance.transform.localPosition = effectsPos;
            effectsInstance.transform.localRotation = gameObject.transform.localRotation;
            effectsInstance.transform.localScale = gameObject.transform.localScale;

            SkeletonAnimation skeletonAnimation = effectsInstance.GetComponent<SkeletonAnimation>();
            skeletonAnimation.timeScale = _skeletonAnimation.timeScale;
            skeletonAnimation.skeleton.FlipX = _flipped;
            skeletonAnimation.skeleton.UpdateWorldTransform();

            _activeEffects.Add(skeletonAnimation);
            skeletonAnimation.state.Complete += OnSpineEffectAnimComplete;
            skeletonAnimation.state.Event += OnSpineEffectAnimEvent;
            skeletonAnimation.state.SetAnimation(0, animName, false);
            // Poses the effect skeleton right away rather than at its next update.
            skeletonAnimation.state.Apply(skeletonAnimation.skeleton);
        }

        /// <summary>
        /// Unhooks the finished effect and destroys only the first tracked copy whose state
        /// matches.
        /// </summary>
        private void OnSpineEffectAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
            state.Complete -= OnSpineEffectAnimComplete;
            state.Event -= OnSpineEffectAnimEvent;

            for (int i = _activeEffects.Count - 1; i >= 0; i--) {
                SkeletonAnimation skeletonAnimation = _activeEffects[i];
                if (skeletonAnimation.state == state) {
                    _activeEffects.RemoveAt(i);
                    Destroy(skeletonAnimation.gameObject);
                    return;
                }
            }
        }

        private void OnSpineEffectAnimEvent(Spine.AnimationState state, int trackIndex, Spine.Event e) {
            // "front" and "back" events place the effect 0.1 below or above the bull's current z.
            if (e.Data.Name == "front") {
                SetEffectZOffsetByState(state, -0.1f);
            }
            else if (e.Data.Name == "back") {
                SetEffectZOffsetByState(state, 0.1f);
            }
        }

        /// <summary>
        /// Returns whether a running effect with this state was found and moved.
        /// </summary>
        private bool SetEffectZOffsetByState(Spine.AnimationState state, float zOffset) {
            foreach (SkeletonAnimation skeletonAnimation in _activeEffects) {
                if (skeletonAnimation.state == state) {
                    skeletonAnimation.transform.localPosition = new Vector3(
                        skeletonAnimation.transform.localPosition.x,
                        skeletonAnimation.transform.localPosition.y,
                        this.gameObject.transform.localPosition.z + zOffset
                    );
                    return true;
                }
            }
            return false;
        }
    }
}
