// Stand-in for the Unity engine's Animator: no clips; it holds its parameters and the state last played.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool IsName(string stateName) => name == stateName;
    }

    public class Animator : Behaviour
    {
        public AnimatorCullingMode cullingMode;
        public float speed = 1f;
        /// <summary>Stand-in only: the length in seconds of every state, there being no clips.</summary>
        public float stateLength = 1f;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state = "";
        float stateStart;

        /// <summary>The parameters in use: each name given a value other than false/0. Clearing a name never set adds none.</summary>
        public int parameterCount => parameters.Count;

        void Set(string name, object value, bool isDefault) { if (!isDefault || parameters.ContainsKey(name)) parameters[name] = value; }
        public void SetBool(string name, bool value) => Set(name, value, !value);
        public void SetFloat(string name, float value) => Set(name, value, value == 0f);
        public void SetInteger(string name, int value) => Set(name, value, value == 0);
        public void SetTrigger(string name) => Set(name, true, false);
        public void ResetTrigger(string name) => Set(name, false, true);
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { state = stateName; stateStart = Time.time - normalizedTime * stateLength; }
        public void StopPlayback() { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
        {
            name = state, length = stateLength,
            normalizedTime = stateLength > 0f ? (Time.time - stateStart) * speed / stateLength : 0f,
        };
    }
}
