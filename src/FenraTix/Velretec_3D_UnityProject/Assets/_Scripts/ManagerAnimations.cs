/*
 * Keeps the list of animation data records and connects each record to a scene object, either as
 * an imported Unity Animation component or as AnimationPlayer components that AddComponent puts on
 * objects. AddAnimation creates a record and registers its id on a data object. LoadAnimations or
 * LoadAnimation then visits each object that carries that id and calls LoadObjectAnimation, which
 * sets up playback and marks the record Loaded. Play, pause, next, previous, stop and seek calls
 * come in by list index, by animation id, or by object and animation id. Each one splits on
 * Imported: the Unity Animation component is driven directly, otherwise the AnimationPlayers are
 * called. Keyframe helpers add, store, restore, copy and paste keyframe values within animated
 * properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalteTix;

public class ManagerAnimations : Manager
{
    /// <summary>
    /// Holds the keyframe most recently picked by CopyKeyframe; PaseKeyframe reads from it, and it
    /// stays set after a paste.
    /// </summary>
    private TalteTix.DataKeyFrame copyBuffer;
    public List<TalteTix.DataAnimation> Animations { get; set; }
    public bool objecloaded;
    /// <summary>
    /// Raised by DeleteAnimation and LoadObjectAnimation with the affected DataAnimation as sender
    /// and null event args.
    /// </summary>
    public event EventHandler AnimationListChanged;

    /// <summary>
    /// Finds the other managers before any animation work, since AddAnimation and the load methods
    /// use ManagerObjects and ManagerUI.
    /// </summary>
    public override void Initialize()
    {
        FindManagers();
        Animations = new List<TalteTix.DataAnimation>();
        Initialized = true;
    }

    /// <summary>
    /// Returns the new record, or null when the data object is missing or has no GameObject; in
    /// that case only an error is logged and nothing is added.
    /// </summary>
    public TalteTix.DataAnimation AddAnimation(Guid dataObjectId, Animation importedAnimation = null)
    {
        Debug.Log(">>>>>>>>>>>>>>>>> Add Animation <<<<<<<<<<<<<<<<<<<<<<<<<");
        TalteTix.DataObject dataObject = ManagerObjects.GetDataObject(dataObjectId);
        if (dataObject?.GameObject != null)
        {
            TalteTix.DataAnimation dataAnimation = new TalteTix.DataAnimation();
            dataAnimation.Initialize();
            // The number is one past the object's current animation count, so an object named
            // Chair that already has 2 animations gets "Chair Animation 3".
            String defaultName = String.Format("{0} Animation {1}", dataObject.GetName(), dataObject.AnimationIds.Count + 1);
            dataAnimation.GetSettingName().Value = defaultName;
            dataAnimation.GetSettingName().DefaultValue = defaultName;
            if (importedAnimation != null)
            {
                dataAnimation.Imported = true;
                dataAnimation.SourceName = importedAnimation.name;
                AnimationClip importedAnimationClip = importedAnimation.clip;
                // With a clip present, duration comes from the clip length and is hidden in the
                // editor, since the clip fixes it; the play mode choices are narrowed to the three
                // wrap modes that LoadObjectAnimation maps.
                if (importedAnimationClip != null)
                {
                    dataAnimation.GetSettingDuration().Value = importedAnimationClip.length;
                    dataAnimation.GetSettingDuration().ShowOnEditor = false;
                    dataAnimation.GetSettingPlayMode().Values = new List<String> { "Once", "Loop", "PingPong" };
                    dataAnimation.GetSettingAnimationMode().ShowOnEditor = false;
                }
            }

            // The record goes into the manager list first and then its id goes onto the object,
            // which is what GetDataObjectsWithAnimation later uses to find it.
            Animations.Add(dataAnimation);
            dataObject.AddAnimation(dataAnimation.Id);

            return dataAnimation;
        }
        else
        {
            Debug.LogError(String.Format("Failed to add animation: GameObject for dataObjectId {0} is null.", dataObjectId));
        }

        return null;
    }

    /// <summary>
    /// Loads only records not yet Loaded, so calling it again after new animations arrive skips the
    /// ones already set up. The progress box gets every pending name as a sub-step first, then each
    /// sub-step is marked current and set to 100% once its animation has loaded.
    /// </summary>
    public void LoadAnimations()
    {
        Debug.Log(">>>>>>>>>>>>>>>>> Add LoadAnimations <<<<<<<<<<<<<<<<<<<<<<<<<");
        List<TalteTix.DataAnimation> dataAnimations = Animations.FindAll(dataItem => !dataItem.Loaded);

        List<String> animationsName = new List<String>();
        foreach (TalteTix.DataAnimation dataAnimation in dataAnimations)
        {
            animationsName.Add((dataAnimation.GetSetting("name") as TalteTix.DataParameterString).Value);
        }

        ManagerUI.ProgressionBox.SetSubSteps("Animations", animationsName);
        foreach (TalteTix.DataAnimation dataAnimation in dataAnimations)
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Animations", (dataAnimation.GetSetting("name") as TalteTix.DataParameterString).Value);
            LoadAnimation(dataAnimation.Id);
            // LoadObjectAnimation also starts auto-start animations, so an auto-start record can
            // get Play called here once more after that.
            if (dataAnimation.GetAutoStart())
            {
                AnimationPlay(dataAnimation.Id);
            }
            ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Animations", (dataAnimation.GetSetting("name") as TalteTix.DataParameterString).Value, 1f);
        }
    }

    /// <summary>
    /// An animation that no data object references leads to no LoadObjectAnimation call and stays
    /// not Loaded.
    /// </summary>
    public void LoadAnimation(Guid animationId)
    {
        Debug.Log(">>>>>>>>>>>>>>>>> Add LoadAnimation <<<<<<<<<<<<<<<<<<<<<<<<<");
        List<TalteTix.DataObject> dataObjects = ManagerObjects.GetDataObjectsWithAnimation(animationId);
        foreach (TalteTix.DataObject dataObject in dataObjects)
        {
            LoadObjectAnimation(dataObject.Id, animationId);
        }
    }

    /// <summary>
    /// Takes the id off every object that holds it before the record leaves the list, then raises
    /// AnimationListChanged with the removed record.
    /// </summary>
    public void DeleteAnimation(Guid dataAnimationId)
    {
        List<TalteTix.DataObject> dataObjects = ManagerObjects.GetDataObjectsWithAnimation(dataAnimationId);
        foreach (TalteTix.DataObject dataObject in dataObjects)
        {
            if (dataObject != null)
            {
                ManagerObjects.RemoveAnimation(dataObject.Id, dataAnimationId);
            }
        }

        TalteTix.DataAnimation dataAnimation = GetDataAnimation(dataAnimationId);
        Animations.Remove(dataAnimation);
        AnimationListChanged?.Invoke(dataAnimation, null);
    }

    /// <summary>
    /// Only empties the manager's list; the animation ids stored on data objects are left as they
    /// are.
    /// </summary>
    public void DeleteAnimations()
    {
        Animations.Clear();
    }

    /// <summary>
    /// Puts a record back into the list without checking for duplicates or touching any object's
    /// animation ids.
    /// </summary>
    public void RestoreAnimation(TalteTix.DataAnimation animation)
    {
        Animations.Add(animation);
    }

    /// <summary>
    /// For imported animations this only sets the wrap mode and auto-play on the existing Animation
    /// component. Otherwise it adds a new AnimationPlayer to the object's GameObject, so loading
    /// the same pair twice adds a second player.
    /// </summary>
    public void LoadObjectAnimation(Guid dataObjectId, Guid animationId)
    {
        TalteTix.DataObject dataObject = ManagerObjects.GetDataObject(dataObjectId);
        TalteTix.DataAnimation dataAnimation = GetDataAnimation(animationId);
        if (dataAnimation.Imported)
        {
            if (dataAnimation.ImportedAnimation != null)
            {

                // Loop and PingPong map to Unity wrap modes of the same name; any other play mode
                // falls back to WrapMode.Once.
                switch (dataAnimation.GetPlayMode())
                {
                    case TalteTix.DataAnimation.PlayModes.Loop:
                        dataAnimation.ImportedAnimation.wrapMode = WrapMode.Loop;
                        break;

                    case TalteTix.DataAnimation.PlayModes.PingPong:
                        dataAnimation.ImportedAnimation.wrapMode = WrapMode.PingPong;
                        break;

                    default:
                        dataAnimation.ImportedAnimation.wrapMode = WrapMode.Once;
                        break;
                }

                dataAnimation.ImportedAnimation.playAutomatically = dataAnimation.GetAutoStart();
            }
        }
        else
        {
            // add an animation player
            AnimationPlayer animationPlayer = dataObject.GameObject.AddComponent<AnimationPlayer>();
            // The player is tied to this object and animation id; the per-object control methods
            // later find it by its DataObjectId.
            animationPlayer.Initialize(dataObjectId, animationId);
            dataAnimation.AnimationPlayers.Add(animationPlayer);
        }

        // Set even when an imported record has no ImportedAnimation, so LoadAnimations will not
        // try it again.
        dataAnimation.Loaded = true;

        if (dataAnimation.GetAutoStart())
        {
            AnimationPlay(dataAnimation.Id);
        }

        AnimationListChanged?.Invoke(dataAnimation, null);
    }

    /// <summary>
    /// The animated property is created on first use from the object's property of that name. The
    /// keyframe name counts keyframes after the add, so the third keyframe on a property is named
    /// "Keyframe 3".
    /// </summary>
    public TalteTix.DataKeyFrame AddKeyFrame(Guid animationId, String propertyName, Guid dataObjectId, float time)
    {
        TalteTix.DataAnimation dataAnimation = GetDataAnimation(animationId);

        // add animatedProperty if necessary
        TalteTix.DataAnimation.AnimatedProperty animatedProperty = dataAnimation.GetAnimatedProperty(propertyName);
        if (animatedProperty == null)
        {
            TalteTix.DataParameter dataParameter = ManagerObjects.GetDataObject(dataObjectId).GetProperty(propertyName);
            animatedProperty = dataAnimation.AddAnimatedProperty(dataParameter);
        }

        TalteTix.DataKeyFrame newDataKeyFrame = animatedProperty.AddKeyFrame(time);
        newDataKeyFrame.GetSettingName().Value = "Keyframe " + animatedProperty.KeyFrames.Count;
        return newDataKeyFrame;
    }

    /// <summary>
    /// Puts back an existing keyframe object, not a new one, and first recreates the animated
    /// property if it has been removed.
    /// </summary>
    public void RestoreKeyFrame(Guid animationId, String propertyName, TalteTix.DataKeyFrame dataKeyFrame, Guid dataObjectId)
    {
        TalteTix.DataAnimation dataAnimation = GetDataAnimation(animationId);

        // add animatedProperty if necessary
        TalteTix.DataAnimation.AnimatedProperty animatedProperty = dataAnimation.GetAnimatedProperty(propertyName);
        if (animatedProperty == null)
        {
            TalteTix.DataParameter dataParameter = ManagerObjects.GetDataObject(dataObjectId).GetProperty(propertyName);
            animatedProperty = dataAnimation.AddAnimatedProperty(dataParameter);
        }

        animatedProperty.AddKeyFrame(dataKeyFrame);
    }

    /// <summary>
    /// Captures the object's current property value into the keyframe. It clones the value the
    /// first time and writes into the existing value object after that.
    /// </summary>
    public void StoreKeyFrame(Guid animationId, String animatedName, Guid keyFrameId, Guid dataObjectId)
    {
        TalteTix.DataKeyFrame dataKeyFrame = GetDataAnimation(animationId).GetAnimatedProperty(animatedName).GetKeyFrame(keyFrameId);
        TalteTix.DataObject dataObject = ManagerObjects.GetDataObject(dataObjectId);

        if (dataKeyFrame.Value == null)
        {
            dataKeyFrame.Value = dataObject.GetProperty(animatedName).Clone();
        }
        else
        {
            dataKeyFrame.Value.SetValue(dataObject.GetProperty(animatedName));
        }
    }

    /// <summary>
    /// Matches by keyframe id and does nothing when the property or keyframe is gone. Each of the
    /// target's properties is set from the one with the same name in the saved keyframe, then the
    /// value is replaced by a clone.
    /// </summary>
    public void RestoreKeyFrame(Guid animationId, String valueName, TalteTix.DataKeyFrame keyFrame)
    {
        TalteTix.DataAnimation.AnimatedProperty animatedParam = GetDataAnimation(animationId).GetAnimatedProperty(valueName);
        if (animatedParam != null)
        {
            TalteTix.DataKeyFrame keyFrameToReplace = animatedParam.GetKeyFrame(keyFrame.Id);
            if (keyFrameToReplace != null)
            {
                // restore values
                foreach (TalteTix.DataParameter setting in keyFrameToReplace.Properties)
                {
                    setting.SetValue(keyFrame.GetProperty(setting.Name));
                }
                keyFrameToReplace.Value = keyFrame.Value.Clone();
            }
        }
    }

    /// <summary>
    /// Nothing is buffered unless the animation, the property and the keyframe all exist, so a
    /// failed lookup leaves the earlier buffer in place.
    /// </summary>
    public void CopyKeyframe(Guid dataAnimationId, string animatedName, Guid keyframeId)
    {
        TalteTix.DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);
        if (dataAnimation != null)
        {
            TalteTix.DataAnimation.AnimatedProperty animatedProperty = dataAnimation.GetAnimatedProperty(animatedName);
            if (animatedProperty != null && animatedProperty.KeyFrames.Count > 0)
            {
                TalteTix.DataKeyFrame keyFrame = animatedProperty.GetKeyFrame(keyframeId);
                if (keyFrame != null)
                {
                    copyBuffer = keyFrame;
                }
            }
        }
    }

    /// <summary>
    /// Copies every setting of the buffered keyframe onto the target except time, name and label,
    /// so the target keeps its place and identity. The value is cloned so later edits to the target
    /// do not reach the buffered keyframe.
    /// </summary>
    public void PaseKeyframe(Guid dataAnimationId, string animatedName, Guid keyframeId)
    {
        TalteTix.DataAnimation dataAnimation = ManagerAnimations.GetDataAnimation(dataAnimationId);
        if (dataAnimation != null)
        {
            TalteTix.DataAnimation.AnimatedProperty animatedProperty = dataAnimation.GetAnimatedProperty(animatedName);
            if (animatedProperty != null && animatedProperty.KeyFrames.Count > 0)
            {
                TalteTix.DataKeyFrame keyFrame = animatedProperty.GetKeyFrame(keyframeId);
                if (keyFrame != null && copyBuffer != null)
                {
                    foreach (TalteTix.DataParameter setting in keyFrame.Settings)
                    {
                        if (setting.Name != "time" && setting.Name != "name" && setting.Name != "label")
                        {
                            keyFrame.SetSetting(copyBuffer.GetSetting(setting.Name));
                        }
                    }

                    keyFrame.Value = copyBuffer.Value.Clone();
                }
            }
        }
    }



    public TalteTix.DataAnimation GetDataAnimation(Guid animationId)
    {
        return Animations.Find(animation => animation.Id == animationId);
    }

    /// <summary>
    /// Returns -1 when no animation has that id.
    /// </summary>
    public int GetDataAnimationIndex(Guid animationId)
    {
        return Animations.FindIndex(animation => animation.Id == animationId);
    }

    // Play by index
    public void AnimationPlay(int animationIndex)
    {
        // Indexes at or past the list count are ignored without a log.
        if (animationIndex < Animations.Count)
        {
            AnimationPlay(Animations[animationIndex].Id);
        }
    }

    public void AnimationPlay(Guid animationId)
    {
        Debug.Log(String.Format("AnimationPlay appelé avec ID {0}", animationId));

        TalteTix.DataAnimation dataAnimation = GetDataAnimation(animationId);
        if (dataAnimation == null)
        {
            Debug.LogError(String.Format("Aucune animation trouvée pour l'ID {0}", animationId));
            return;
        }
        // Imported records go through the Unity Animation component, and only when it is present;
        // a record marked Imported without a component falls through to its AnimationPlayers.
        if (dataAnimation.Imported && dataAnimation.ImportedAnimation != null)
        {
            Debug.Log("Animation importée trouvée : " + dataAnimation.ImportedAnimation.clip?.name);

            // When no default clip is set, the first clip registered on the component becomes the
            // default; with none registered nothing plays.
            if (dataAnimation.ImportedAnimation.clip == null)
            {
                Debug.LogWarning("Aucun clip assigné dans le champ Animation. Assignation depuis Animations...");
                if (dataAnimation.ImportedAnimation.GetClipCount() > 0)
                {
                    // Enumerating an Animation component yields its AnimationState entries; the
                    // loop takes the first one and breaks.
                    foreach (AnimationState state in dataAnimation.ImportedAnimation)
                    {
                        dataAnimation.ImportedAnimation.clip = state.clip;
                        Debug.Log("Clip assigné : " + state.clip.name);
                        break;
                    }
                }
                else
                {
                    Debug.LogError("Aucun clip disponible dans Animations pour être assigné.");
                    return;
                }
            }

            // Activer le composant et son GameObject
            dataAnimation.ImportedAnimation.enabled = true;
            dataAnimation.ImportedAnimation.gameObject.SetActive(true);

            // Forcer legacy si nécessaire
            if (!dataAnimation.ImportedAnimation.clip.legacy)
            {
                // The legacy Animation component only plays clips flagged legacy.
                dataAnimation.ImportedAnimation.clip.legacy = true;
            }

            dataAnimation.ImportedAnimation.Play();
            Debug.Log("Animation " + dataAnimation.ImportedAnimation.clip.name + " jouée avec succès.");
        }
        else
        {
            Debug.Log(String.Format("Jouant via AnimationPlayers pour l'animation {0}", animationId));
            // Every player made for this animation is started, one per object that
            // LoadObjectAnimation handled.
            foreach (AnimationPlayer animationPlayer in dataAnimation.AnimationPlayers)
            {
                Debug.Log("Jouant AnimationPlayer : " + animationPlayer.name);
                animationPlayer.Play();
            }
        }
    }

    /// <summary>
    /// For imported records the whole Animation component plays, and the object id plays no part in
    /// the choice.
    /// </summary>
    public void ObjectAnimationPlay(Guid dataObjectId, Guid animationId)
    {
        Debug.Log(String.Format(" Animation ID {0} .2", animationId));
        TalteTix.DataAnimation dataAnimation = GetDataAnimation(animationId);
        if (dataAnimation.Imported && dataAnimation.ImportedAnimation != null)
        {
            dataAnimation.ImportedAnimation.enabled = true; // Activez le composant
            dataAnimation.ImportedAnimation.Play();
        }
        else
        {
            // Picks the single player whose DataObjectId matches, so only that object's copy of
            // the animation plays.
            dataAnimation.AnimationPlayers.Find(animationPlayer => animationPlayer.DataObjectId == dataObjectId).Play();
        }
    }

    // Pause by index
    public void AnimationPause(int animationIndex)
    {
        if (animationIndex < Animations.Count)
        {
            AnimationPause(Animations[animationIndex].Id);
        }
    }

    public void AnimationPause(Guid animationId)
    {
        TalteTix.DataAnimation dataAnimation = GetDataAnimation(animationId);
        if (dataAnimation.Imported && dataAnimation.ImportedAnimation != null)
        {
            // Turning the component off freezes it at its current time; AnimationPlay turns it
            // back on before playing.
            dataAnimation.ImportedAnimation.enabled = false; // Équivalent à Pause pour les animations importées
        }
        else
        {
            foreach (AnimationPlayer animationPlayer in dataAnimation.AnimationPlayers)
            {
                animationPlayer.Pause();
            }
        }
    }

    public void ObjectAnimationPause(Guid dataObjectId, Guid animationId)
    {
        TalteTix.DataAnimation dataAnimation = GetDataAnimation(animationId);
        if (dataAnimation.Imported && dataAnimation.ImportedAnimation != null)
        {
            dataAnimation.ImportedAnimation.enabled = false;
        }
        else
        {
            dataAnimation.AnimationPlayers.Find(animationPlayer => animationPlayer.DataObjectId == dataObjectId).Pause();
        }
    }

    // Next by index
    public void AnimationNext(int animationIndex)
    {
        if (animationIndex < Animations.Count)
        {
            AnimationNext(Animations[animationIndex].Id);
        }
    }

    /// <summary>
    /// Imported animations have no next step here, so the call only does something for
    /// AnimationPlayers.
    /// </summary>
    public void AnimationNext(Guid animationId)
    {
        TalteTix.DataAnimation dataAnimation = GetDataAnimation(animationId);
        if (!dataAnimation.Imported || dataAnimation.ImportedAnimation == null)
        {
            foreach (AnimationPlayer animationPlayer in dataAnimation.AnimationPlayers)
            {
                animationPlayer.Next();
            }
        }
        // Les animations importées n'ont pas de fonctionnalité "Next" directe
    }

    public void ObjectAnimationNext(Guid dataObjectId, Guid animationId)
    {
        TalteTix.DataAnimation dataAnimation = GetDataAnimation(animationId);
        if (!dataAnimation.Imported || dataAnimation.ImportedAnimation == null)
        {
            dataAnimation.AnimationPlayers.Find(animationPlayer => animationPlayer.DataObjectId == dataObjectId).Next();
        }
    }

    // Previous by index
    public void AnimationPrevious(int animationIndex)
    {
        if (animationIndex < Animations.Count)
        {
            AnimationPrevious(Animations[animationIndex].Id);
        }
    }

    public void AnimationPrevious(Guid animationId)
    {
        TalteTix.DataAnimation dataAnimation = GetDataAnimation(animationId);
        if (dataAnimation.Imported && dataAnimation.ImportedAnimation != null)
        {
            // For imported animations, previous means rewinding the component to the start.
            dataAnimation.ImportedAnimation.Rewind();
        }
        else
        {
            foreach (AnimationPlayer animationPlayer in dataAnimation.AnimationPlayers)
            {
                animationPlayer.Previous();
            }
        }
    }

    public void ObjectAnimationPrevious(Guid dataObjectId, Guid animationId)
    {
        TalteTix.DataAnimation dataAnimation = GetDataAnimation(animationId);
        if (dataAnimation.Imported && dataAnimation.ImportedAnimation != null)
        {
            dataAnimation.ImportedAnimation.Rewind();
        }
        else
        {
            dataAnimation.AnimationPlayers.Find(animationPlayer => animationPlayer.DataObjectId == dataObjectId).Previous();
        }
    }

    // Stop by index
    public void AnimationStop(int animationIndex)
    {
        if (animationIndex < Animations.Count)
        {
            AnimationStop(Animations[animationIndex].Id);
        }
    }

    public void AnimationStop(Guid animationId)
    {
        TalteTix.DataAnimation dataAnimation = GetDataAnimation(animationId);
        if (dataAnimation.Imported && dataAnimation.ImportedAnimation != null)
        {
            // Stop is followed by Rewind so the next Play starts from time zero.
            dataAnimation.ImportedAnimation.Stop();
            dataAnimation.ImportedAnimation.Rewind();
        }
        else
        {
            foreach (AnimationPlayer animationPlayer in dataAnimation.AnimationPlayers)
            {
                animationPlayer.Stop();
            }
        }
    }

    public void ObjectAnimationStop(Guid dataObjectId, Guid animationId)
    {
        TalteTix.DataAnimation dataAnimation = GetDataAnimation(animationId);
        if (dataAnimation.Imported && dataAnimation.ImportedAnimation != null)
        {
            dataAnimation.ImportedAnimation.Stop();
            dataAnimation.ImportedAnimation.Rewind();
        }
        else
        {
            dataAnimation.AnimationPlayers.Find(animationPlayer => animationPlayer.DataObjectId == dataObjectId).Stop();
        }
    }

    // Seek by index
    public void AnimationSeek(int animationIndex, float time)
    {
        if (animationIndex < Animations.Count)
        {
            AnimationSeek(Animations[animationIndex].Id, time);
        }
    }

    public void AnimationSeek(Guid animationId, float time)
    {
        TalteTix.DataAnimation dataAnimation = GetDataAnimation(animationId);
        // Seeking is only passed on to AnimationPlayers; imported animations ignore it.
        if (!dataAnimation.Imported || dataAnimation.ImportedAnimation == null)
        {
            foreach (AnimationPlayer animationPlayer in dataAnimation.AnimationPlayers)
            {
                animationPlayer.Seek(time);
            }
        }
        // Les animations importées n'ont pas de "Seek" direct
    }

    public void ObjectAnimationSeek(Guid dataObjectId, Guid animationId, float time)
    {
        TalteTix.DataAnimation dataAnimation = GetDataAnimation(animationId);
        if (!dataAnimation.Imported || dataAnimation.ImportedAnimation == null)
        {
            dataAnimation.AnimationPlayers.Find(animationPlayer => animationPlayer.DataObjectId == dataObjectId).Seek(time);
        }
    }

    // Play from beginning by index
    public void AnimationPlayFromBeginning(int animationIndex)
    {
        if (animationIndex < Animations.Count)
        {
            AnimationPlayFromBeginning(Animations[animationIndex].Id);
        }
    }

    /// <summary>
    /// Seeks to 0 before playing, which resets AnimationPlayers; for imported records the seek does
    /// nothing, and the Play call runs on its own.
    /// </summary>
    public void AnimationPlayFromBeginning(Guid animationId)
    {
        AnimationSeek(animationId, 0);
        AnimationPlay(animationId);
    }

    public void ObjectAnimationPlayFromBeginning(Guid dataObjectId, Guid animationId)
    {
        ObjectAnimationSeek(dataObjectId, animationId, 0.0f);
        ObjectAnimationPlay(dataObjectId, animationId);
    }
}
