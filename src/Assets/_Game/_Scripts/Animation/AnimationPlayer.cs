/*
 * Plays one keyframed animation on one scene object by interpolating each animated property
 * between the key frames around the playhead and writing the result back to the object. Initialize
 * must run first, since it fetches the object and animation data through the scene managers. Each
 * frame, Update advances CurrentTime, GetCurrentStep picks a start and end key frame per property,
 * and SetProperty turns the playhead's position between them into an eased value. The transport
 * methods only move CurrentTime or the pause flag, and those that jump call ForceSetProperties so
 * that values are still applied while paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TalteTix;

public class AnimationPlayer : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve curve;
    
    private ManagerAnimations managerAnimations;
    private ManagerObjects managerObjects;

    private DataObject dataObject;
    private DataAnimation dataAnimation;
    /// <summary>
    /// True when key frames are walked from the end backwards. GetCurrentStep resets it from the
    /// play mode on every call, except in PingPong, where only the end-of-animation switch flips
    /// it.
    /// </summary>
    private bool reverse=false;
    /// <summary>
    /// Duration minus CurrentTime, recomputed each Update. Reverse playback looks up key frames by
    /// this value instead of by CurrentTime.
    /// </summary>
    private float remainingTime;
    /// <summary>
    /// Set only when a Once or OnceReverse animation runs past its duration, so that Play knows to
    /// rewind before resuming.
    /// </summary>
    private bool endReached;
    /// <summary>
    /// Set by GetCurrentStep when a step wraps around the animation's ends. SetProperty then
    /// measures that step across the end of the animation.
    /// </summary>
    private bool looping;
    /// <summary>
    /// Held true for two end-of-frame waits after a jump, so that Update writes property values
    /// even while paused.
    /// </summary>
    private bool forceSetProperty;
    private bool initialized;
        
    public Guid AnimationId { get; set; }
    public Guid DataObjectId { get; set; }
    public float CurrentTime { get; set; }
    public bool IsPaused { get; set; }


    /// <summary>
    /// Must be called before the other methods, which read dataAnimation and dataObject; Update
    /// does nothing until it has run. Animations without auto start begin paused.
    /// </summary>
    public void Initialize(Guid dataObjectId, Guid animationId)
    {
        managerObjects = FindObjectOfType<ManagerObjects>();
        managerAnimations = FindObjectOfType<ManagerAnimations>();

        AnimationId = animationId;
        DataObjectId = dataObjectId;

        dataObject = managerObjects.GetDataObject(dataObjectId);
        dataAnimation = managerAnimations.GetDataAnimation(animationId);

        IsPaused = dataAnimation.GetAutoStart() ? false : true;

        initialized = true;
    }

    
    /// <summary>
    /// Toggles pause rather than always resuming. A finished Once or OnceReverse animation is
    /// rewound to 0 first, so Play replays it; the looping modes never set endReached.
    /// </summary>
    public void Play()
    {            
        if (endReached == true)
        {
            if (dataAnimation.GetPlayMode() == DataAnimation.PlayModes.Once ||
                dataAnimation.GetPlayMode() == DataAnimation.PlayModes.OnceReverse)
            {
                CurrentTime = 0;
                endReached = false;
            }
        }
        
        IsPaused = !IsPaused;
    }

    
    public void Pause()
    {
        IsPaused = true;

        // Pausing alone stops Update from writing values, so the values at the paused time are
        // forced through explicitly.
        ForceSetProperties();
    }


    public void Stop()
    {
        IsPaused = true;
        CurrentTime = 0;

        ForceSetProperties();
    }


    /// <summary>
    /// Jumps to the last key frame, in list order, whose time is strictly below CurrentTime, or to
    /// 0 if there is none. For example, frames at 0, 1 and 2 with CurrentTime 1 go to 0.
    /// </summary>
    public void Previous()
    {
        DataKeyFrame dataKeyFrame = dataAnimation.GetKeyFrames().FindLast((keyframe) => keyframe.GetTime() < CurrentTime);

        if (dataKeyFrame != null)
        {
            CurrentTime = dataKeyFrame.GetTime();
        }
        else
        {
            CurrentTime = 0;
        }

        ForceSetProperties();
    }


    /// <summary>
    /// Jumps to the first key frame, in list order, whose time is strictly above CurrentTime, or to
    /// the end of the animation if there is none.
    /// </summary>
    public void Next()
    {
        DataKeyFrame dataKeyFrame = dataAnimation.GetKeyFrames().Find((keyframe) => keyframe.GetTime() > CurrentTime);

        if (dataKeyFrame != null)
        {
            CurrentTime = dataKeyFrame.GetTime();
        }
        else
        {
            CurrentTime = dataAnimation.GetDuration();
        }

        ForceSetProperties();
    }


    /// <summary>
    /// Times outside 0 to the duration are ignored and nothing changes.
    /// </summary>
    public void Seek(float time)
    {
        if (time >= 0 && time <= dataAnimation.GetDuration())
        {
            CurrentTime = time;
            ForceSetProperties();
        }
    }


    void Update()
    {
        if (!initialized) return;

        if (!IsPaused)
        {
            CurrentTime += Time.deltaTime;
        }

        remainingTime = dataAnimation.GetDuration() - CurrentTime;
        
        // Past the duration, no interpolation happens and the else branch applies the play mode
        // instead.
        if (CurrentTime <= dataAnimation.GetDuration())
        {
            bool shouldPause = false;

            foreach (DataAnimation.AnimatedProperty animatedProperty in dataAnimation.AnimatedProperties)
            {
                if (animatedProperty.KeyFrames.Count > 0)
                {
                    var (startKeyFrame, endKeyFrame) = GetCurrentStep(animatedProperty);

                    // A step is interpolated while the next frame's delta will not reach its end
                    // key frame, and always while wrapping. Otherwise the step counts as finished,
                    // and a Stop action on its end key frame pauses the animation.
                    if (startKeyFrame != null && endKeyFrame != null)
                    {
                        // Pending key frames: update
                        if ((!reverse && CurrentTime + Time.deltaTime < endKeyFrame.GetTime()) ||
                            (reverse && remainingTime - Time.deltaTime > endKeyFrame.GetTime()) ||
                            looping == true)
                        {
                            // Paused playback writes nothing here; only the forced write below
                            // updates a paused object.
                            if (!IsPaused)
                            {
                                SetProperty(startKeyFrame, endKeyFrame);
                            }
                        }
                        // Animation end: stop
                        else
                        {
                            if (endKeyFrame.GetAction() == DataKeyFrame.Actions.Stop)
                            {
                                shouldPause = true;
                            }
                        }

                        if (forceSetProperty == true)
                        {
                            SetProperty(startKeyFrame, endKeyFrame);
                        }
                    }
                }
            }

            // Pausing after the loop lets every property reach its step end in the same frame.
            if (shouldPause == true)
            {
                IsPaused = true;
                return;
            }
        }
        // End of the animation
        else
        {            
            // Loop and LoopReverse restart at 0. PingPong also flips the direction, which persists
            // because GetCurrentStep leaves reverse untouched in that mode.
            switch (dataAnimation.GetPlayMode())
            {
                case DataAnimation.PlayModes.Once:
                    IsPaused = true;
                    endReached = true;
                    break;

                case DataAnimation.PlayModes.Loop:
                    CurrentTime = 0;
                    break;

                case DataAnimation.PlayModes.PingPong:
                    reverse = !reverse;
                    CurrentTime = 0;
                    break;

                case DataAnimation.PlayModes.OnceReverse:
                    IsPaused = true;
                    endReached = true;
                    break;

                case DataAnimation.PlayModes.LoopReverse:
                    CurrentTime = 0;
                    break;
            }
        }
    }


    /// <summary>
    /// Each call starts its own coroutine, and the first one to finish clears the flag.
    /// </summary>
    private void ForceSetProperties()
    {
        forceSetProperty = true;

        StartCoroutine(WaitEndOfSetProperties());
    }


    private IEnumerator WaitEndOfSetProperties()
    {
        // Waiting for two frame ends makes at least one whole Update run with the flag set,
        // whatever point in the frame the call came from.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        forceSetProperty = false;
    }


    /// <summary>
    /// Returns the key frames that bracket the playhead for one property. As side effects, it sets
    /// reverse from the play mode and sets looping when the pair wraps. Forward playback searches
    /// by CurrentTime and reverse playback by remainingTime, so a reverse step runs from a later
    /// key frame to an earlier one.
    /// </summary>
    private (DataKeyFrame, DataKeyFrame) GetCurrentStep(DataAnimation.AnimatedProperty animatedProperty)
    {
        DataKeyFrame startKeyFrame;
        DataKeyFrame endKeyFrame;

        DataAnimation.PlayModes playMode = dataAnimation.GetPlayMode();

        if (playMode == DataAnimation.PlayModes.Once || playMode == DataAnimation.PlayModes.Loop)
        {
            reverse = false;
        }
        else
        {
            if (playMode == DataAnimation.PlayModes.OnceReverse || playMode == DataAnimation.PlayModes.LoopReverse)
            {
                reverse = true;
            }
        }

        // A single key frame gives a zero-length step, which SetProperty turns into a constant
        // value.
        if (animatedProperty.KeyFrames.Count == 1)
        {
            startKeyFrame = animatedProperty.KeyFrames[0];
            endKeyFrame = animatedProperty.KeyFrames[0];
        }
        else
        {
            // Go to the previous step
            if (reverse)
            {
                // Next key frame
                startKeyFrame = animatedProperty.GetNextKeyFrame(remainingTime);
                if (startKeyFrame == null)
                {
                    // Only LoopReverse wraps here: with no key frame ahead, the step runs from the
                    // first key frame around to the last one.
                    if (dataAnimation.GetPlayMode() == DataAnimation.PlayModes.LoopReverse)
                    {
                        startKeyFrame = animatedProperty.GetFirstKeyFrame();
                        looping = true;
                    }
                    else
                    {
                        startKeyFrame = animatedProperty.GetLastKeyFrame();
                    }
                }
                else
                {
                    looping = false;
                }

                // Previous key frame
                endKeyFrame = animatedProperty.GetPreviousKeyFrame(startKeyFrame.Id);
                if (endKeyFrame == null)
                {
                    if (dataAnimation.GetPlayMode() == DataAnimation.PlayModes.LoopReverse)
                    {
                        endKeyFrame = animatedProperty.GetLastKeyFrame();
                        looping = true;
                    }
                    else
                    {
                        endKeyFrame = animatedProperty.GetFirstKeyFrame();
                    }
                }
                else
                {
                    looping = false;
                }
            }

            // Go to the next step
            else
            {
                // Previous key frame
                startKeyFrame = animatedProperty.GetPreviousKeyFrame(CurrentTime);
                if (startKeyFrame == null)
                {
                    // In Loop mode, a time before the first key frame belongs to the wrapping step
                    // from the last key frame to the first. The other modes clamp to the first key
                    // frame.
                    if (dataAnimation.GetPlayMode() == DataAnimation.PlayModes.Loop)
                    {
                        startKeyFrame = animatedProperty.GetLastKeyFrame();
                        looping = true;
                    }
                    else
                    {
                        startKeyFrame = animatedProperty.GetFirstKeyFrame();
                    }
                }
                else
                {
                    looping = false;
                }

                // Next key frame
                endKeyFrame = animatedProperty.GetNextKeyFrame(startKeyFrame.Id);
                if (endKeyFrame == null)
                {
                    if (dataAnimation.GetPlayMode() == DataAnimation.PlayModes.Loop)
                    {
                        endKeyFrame = animatedProperty.GetFirstKeyFrame();
                        looping = true;
                    }
                    else
                    {
                        endKeyFrame = animatedProperty.GetLastKeyFrame();
                    }
                }
                else
                {
                    looping = false;
                }
            }

            // Keeps the pair non-null if a lookup still finds nothing.
            if (endKeyFrame == null)
            {
                endKeyFrame = startKeyFrame;
            }
        }
        return (startKeyFrame, endKeyFrame);
    }


    /// <summary>
    /// Measures how far the playhead is through the step as a fraction of the step's length, shapes
    /// that fraction with GetCurve, interpolates the two values according to their parameter type,
    /// and writes the result to the object.
    /// </summary>
    private void SetProperty(DataKeyFrame startKeyFrame, DataKeyFrame endKeyFrame)
    {
        float max;
        float current;
        
        float time1 = startKeyFrame.GetTime();
        float time2 = endKeyFrame.GetTime();

        // A wrapping step spans the animation's end. For a forward step with duration 10, time1 8
        // and time2 2: max = (10 - 8) + 2 = 4. CurrentTime 9 gives current 1 (0.25), and
        // CurrentTime 1 gives 2 + 1 = 3 (0.75).
        if (looping == true)
        {
            // In LoopReverse, time1 is the first key frame and time2 the last, so with duration
            // 10, time1 2 and time2 8 the span is 2 + 10 - 8 = 4.
            if (dataAnimation.GetPlayMode() == DataAnimation.PlayModes.LoopReverse)
            {
                max = time1 + dataAnimation.GetDuration() - time2;
            }
            else
            {
                max = (dataAnimation.GetDuration() - time1) + time2;
            }

            if (reverse == true)
            {
                // Continuing that example, remainingTime 1 gives current 1, and remainingTime 9
                // gives 2 + (10 - 9) = 3.
                if (remainingTime < time1)
                {
                    current = time1 - remainingTime;
                }
                else
                {
                    current = time1 + (dataAnimation.GetDuration() - remainingTime);
                }
            }
            else
            {
                if (CurrentTime > time1)
                {
                    current = CurrentTime - time1;
                }
                else
                {
                    current = ((dataAnimation.GetDuration() - time1) + CurrentTime);
                }
            }
        }
        else
        {
            // In a reverse step, time1 is above time2. For example, key frames 6 and 2 with
            // remainingTime 5 give max 4, current 1 and percentage 0.25.
            if (reverse)
            {
                max = time1 - time2;
                current = time1 - remainingTime; ;
            }
            else
            {
                // For example, key frames 2 and 6 with CurrentTime 3 give max 4, current 1 and
                // percentage 0.25.
                max = time2 - time1;
                current = CurrentTime - time1;
            }
        }

        float percentage = 0.0f;

        // A zero-length step stays at percentage 0, which keeps the start value and avoids
        // dividing by zero.
        if (max > 0)
        {
            percentage = current / max;
        }

        AnimationCurve curve = GetCurve(startKeyFrame, endKeyFrame);

        DataParameter newValue = null;

        // Types are matched exactly, so a value of any other type, or of a derived type, produces
        // no write.
        if (startKeyFrame.Value.GetType() == typeof(DataParameterFloat))
        {
            float start = (startKeyFrame.Value as DataParameterFloat).Value;
            float end = (endKeyFrame.Value as DataParameterFloat).Value;

            float newFloat = Mathf.Lerp(start, end, curve.Evaluate(percentage));

            newValue = new DataParameterFloat(startKeyFrame.Value.Name, newFloat);
        }
        else if (startKeyFrame.Value.GetType() == typeof(DataParameterInt))
        {
            int start = (startKeyFrame.Value as DataParameterInt).Value;
            int end = (endKeyFrame.Value as DataParameterInt).Value;

            // Ints are interpolated as floats and then rounded to the nearest integer.
            int newInt = (int)Mathf.Round(Mathf.Lerp(start, end, curve.Evaluate(percentage)));

            newValue = new DataParameterInt(startKeyFrame.Value.Name, newInt);
        }
        else if (startKeyFrame.Value.GetType() == typeof(DataParameterVector3))
        {
            Vector3 start = (startKeyFrame.Value as DataParameterVector3).Value;
            Vector3 end = (endKeyFrame.Value as DataParameterVector3).Value;

            Vector3 newVector3 = Vector3.zero;

            // A parameter named rotation is blended as quaternions along the shorter arc and comes
            // back as Euler angles from 0 to 360. Other vectors blend per component.
            if (startKeyFrame.Value.Name == "rotation")
            {
                newVector3 = Quaternion.Lerp(Quaternion.Euler(start), Quaternion.Euler(end), curve.Evaluate(percentage)).eulerAngles;
            }
            else
            {
                newVector3 = Vector3.Lerp(start, end, curve.Evaluate(percentage));
            }
            
            // In relative mode, vector and color results get the object's current value added
            // before SetObjectPropertyRelative receives them; floats and ints get no such
            // addition.
            if (dataAnimation.GetAnimationMode() == DataAnimation.AnimationModes.Relative)
            {
                newVector3 += (dataObject.GetProperty(startKeyFrame.Value.Name) as DataParameterVector3).Value;
            }

            newValue = new DataParameterVector3(startKeyFrame.Value.Name, newVector3);
        }
        else if (startKeyFrame.Value.GetType() == typeof(DataParameterColor))
        {
            Color start = (startKeyFrame.Value as DataParameterColor).Value;
            Color end = (endKeyFrame.Value as DataParameterColor).Value;

            Color newColor = Color.Lerp(start, end, curve.Evaluate(percentage));

            if (dataAnimation.GetAnimationMode() == DataAnimation.AnimationModes.Relative)
            {
                newColor += (dataObject.GetProperty(startKeyFrame.Value.Name) as DataParameterColor).Value;
            }

            newValue = new DataParameterColor(startKeyFrame.Value.Name, newColor);
        }

        if (newValue != null)
        {
            if (dataAnimation.GetAnimationMode() == DataAnimation.AnimationModes.Absolute)
            {
                dataObject.SetProperty(newValue);
            }
            else
            {
                dataObject.SetObjectPropertyRelative(newValue);
            }
        }
    }


    /// <summary>
    /// Builds a fresh linear curve from 0 to 1 on every call, replacing the serialized curve field.
    /// It zeroes the start tangent when the start key frame eases out and the end tangent when the
    /// end key frame eases in, which slows the change near that end.
    /// </summary>
    private AnimationCurve GetCurve(DataKeyFrame previousKeyFrame, DataKeyFrame endKeyFrame)
    {
        DataKeyFrame.AccelerationModes acceleration1 = previousKeyFrame.GetAccelerationOut();
        DataKeyFrame.AccelerationModes acceleration2 = endKeyFrame.GetAccelerationIn();

        curve = AnimationCurve.Linear(0, 0, 1, 1);
        Keyframe[] keyframes = curve.keys;

        if (acceleration1 == DataKeyFrame.AccelerationModes.Ease)
        {
            keyframes[0].outTangent = 0;
        }

        if (acceleration2 == DataKeyFrame.AccelerationModes.Ease)
        {
            keyframes[1].inTangent = 0;
        }

        // curve.keys returns a copy of the Keyframe structs, so the edited array has to be
        // assigned back for the new tangents to take effect.
        curve.keys = keyframes;

        return curve;
    }
}
