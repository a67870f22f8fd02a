using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SkinnedModel
{
    /// <summary>
    /// One bone's local transform at one moment of an animation clip.
    /// </summary>
    public class Keyframe
    {
        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }

        public int Bone { get; private set; }
        public TimeSpan Time { get; private set; }
        public Matrix Transform { get; private set; }
    }

    /// <summary>
    /// A named animation: its length and its keyframes, sorted by time.
    /// </summary>
    public class AnimationClip
    {
        public AnimationClip(TimeSpan duration, List<Keyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }

        public TimeSpan Duration { get; private set; }
        public List<Keyframe> Keyframes { get; private set; }
    }

    /// <summary>
    /// What a skinned model carries in Model.Tag: its clips by name and its skeleton (bind pose,
    /// inverse bind pose and the parent index of each bone; the root's parent is -1).
    /// </summary>
    public class SkinningData
    {
        public SkinningData(Dictionary<string, AnimationClip> animationClips, List<Matrix> bindPose,
            List<Matrix> inverseBindPose, List<int> skeletonHierarchy)
        {
            AnimationClips = animationClips;
            BindPose = bindPose;
            InverseBindPose = inverseBindPose;
            SkeletonHierarchy = skeletonHierarchy;
        }

        public Dictionary<string, AnimationClip> AnimationClips { get; private set; }
        public List<Matrix> BindPose { get; private set; }
        public List<Matrix> InverseBindPose { get; private set; }
        public List<int> SkeletonHierarchy { get; private set; }
    }

    /// <summary>
    /// Plays one clip at a time on a skeleton, looping it, and gives the skin transforms that a
    /// SkinnedEffect needs.
    /// </summary>
    public class AnimationPlayer
    {
        readonly SkinningData skinningData;
        readonly Matrix[] boneTransforms;
        readonly Matrix[] worldTransforms;
        readonly Matrix[] skinTransforms;
        int keyframeIndex;

        public AnimationPlayer(SkinningData skinningData)
        {
            if (skinningData == null)
                throw new ArgumentNullException("skinningData");
            this.skinningData = skinningData;
            int bones = skinningData.BindPose.Count;
            boneTransforms = new Matrix[bones];
            worldTransforms = new Matrix[bones];
            skinTransforms = new Matrix[bones];
            skinningData.BindPose.CopyTo(boneTransforms, 0);
            UpdateSkin(Matrix.Identity);
        }

        public AnimationClip CurrentClip { get; private set; }
        public TimeSpan CurrentTime { get; private set; }

        /// <summary>
        /// Starts a clip from its beginning, with the skeleton back in its bind pose.
        /// </summary>
        public void StartClip(AnimationClip clip)
        {
            if (clip == null)
                throw new ArgumentNullException("clip");
            CurrentClip = clip;
            CurrentTime = TimeSpan.Zero;
            keyframeIndex = 0;
            skinningData.BindPose.CopyTo(boneTransforms, 0);
        }

        /// <summary>
        /// Moves the clip on by time (or to time when relativeToCurrentTime is false), looping
        /// past its end, and recomputes the bone, world and skin transforms.
        /// </summary>
        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform)
        {
            if (CurrentClip == null)
                throw new InvalidOperationException("AnimationPlayer.Update was called before StartClip.");
            if (relativeToCurrentTime)
                time += CurrentTime;
            if (CurrentClip.Duration > TimeSpan.Zero)
                while (time >= CurrentClip.Duration)
                    time -= CurrentClip.Duration;
            if (time < TimeSpan.Zero)
                time = TimeSpan.Zero;
            // Going back in time (a loop) replays the keyframes from the start.
            if (time < CurrentTime)
            {
                keyframeIndex = 0;
                skinningData.BindPose.CopyTo(boneTransforms, 0);
            }
            CurrentTime = time;

            List<Keyframe> keyframes = CurrentClip.Keyframes;
            while (keyframeIndex < keyframes.Count && keyframes[keyframeIndex].Time <= CurrentTime)
            {
                Keyframe keyframe = keyframes[keyframeIndex];
                boneTransforms[keyframe.Bone] = keyframe.Transform;
                keyframeIndex++;
            }
            UpdateSkin(rootTransform);
        }

        void UpdateSkin(Matrix rootTransform)
        {
            for (int bone = 0; bone < boneTransforms.Length; bone++)
            {
                int parent = skinningData.SkeletonHierarchy[bone];
                worldTransforms[bone] = parent < 0
                    ? boneTransforms[bone] * rootTransform
                    : boneTransforms[bone] * worldTransforms[parent];
                skinTransforms[bone] = skinningData.InverseBindPose[bone] * worldTransforms[bone];
            }
        }

        public Matrix[] GetBoneTransforms() { return boneTransforms; }
        public Matrix[] GetWorldTransforms() { return worldTransforms; }
        public Matrix[] GetSkinTransforms() { return skinTransforms; }
    }

    /// <summary>
    /// Reads the SkinningData that a skinned-model content processor stores in a model's Tag:
    /// the clips (name, duration in ticks, keyframes as bone, ticks, matrix), then the bind pose,
    /// the inverse bind pose and the parent index of each bone.
    /// </summary>
    public class SkinningDataReader : ContentTypeReader<SkinningData>
    {
        protected override SkinningData Read(ContentReader input, SkinningData existingInstance)
        {
            Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
            int clipCount = input.ReadInt32();
            for (int i = 0; i < clipCount; i++)
            {
                string name = input.ReadString();
                TimeSpan duration = new TimeSpan(input.ReadInt64());
                int keyframeCount = input.ReadInt32();
                List<Keyframe> keyframes = new List<Keyframe>(keyframeCount);
                for (int k = 0; k < keyframeCount; k++)
                    keyframes.Add(new Keyframe(input.ReadInt32(), new TimeSpan(input.ReadInt64()), input.ReadMatrix()));
                clips.Add(name, new AnimationClip(duration, keyframes));
            }
            int boneCount = input.ReadInt32();
            List<Matrix> bindPose = new List<Matrix>(boneCount);
            List<Matrix> inverseBindPose = new List<Matrix>(boneCount);
            List<int> hierarchy = new List<int>(boneCount);
            for (int i = 0; i < boneCount; i++)
                bindPose.Add(input.ReadMatrix());
            for (int i = 0; i < boneCount; i++)
                inverseBindPose.Add(input.ReadMatrix());
            for (int i = 0; i < boneCount; i++)
                hierarchy.Add(input.ReadInt32());
            return new SkinningData(clips, bindPose, inverseBindPose, hierarchy);
        }
    }
}
