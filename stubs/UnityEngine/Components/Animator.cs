// Stand-in for Unity's Animator, RuntimeAnimatorController, AvatarIKGoal and HumanBodyBones (UnityEngine): keeps the values it is given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }
    public enum HumanBodyBones { Chest = 8 }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        // Last state passed to Play (no animation runs).
        [NonSerialized] internal string playingState;
        [NonSerialized] readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] internal readonly Dictionary<AvatarIKGoal, (Vector3 pos, Quaternion rot, float posWeight, float rotWeight)> ik =
            new Dictionary<AvatarIKGoal, (Vector3, Quaternion, float, float)>();
        [NonSerialized] internal Vector3 lookAtPosition;
        [NonSerialized] internal float lookAtWeight;

        public void Play(string stateName) => playingState = stateName;
        /// <summary>
        /// Any parameter name is stored and read back here, while Unity keeps only the parameters
        /// its controller defines.
        /// </summary>
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;

        // No skeleton: every bone is the animator's own transform.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => transform;

        (Vector3 pos, Quaternion rot, float posWeight, float rotWeight) IK(AvatarIKGoal g) =>
            ik.TryGetValue(g, out var v) ? v : (Vector3.zero, Quaternion.identity, 0f, 0f);
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { var v = IK(goal); v.pos = goalPosition; ik[goal] = v; }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { var v = IK(goal); v.rot = goalRotation; ik[goal] = v; }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { var v = IK(goal); v.posWeight = value; ik[goal] = v; }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { var v = IK(goal); v.rotWeight = value; ik[goal] = v; }
        public void SetLookAtPosition(Vector3 lookAtPosition) => this.lookAtPosition = lookAtPosition;
        public void SetLookAtWeight(float weight) => lookAtWeight = weight;
    }
}
