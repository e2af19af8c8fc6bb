// Stand-in for the Unity engine's Animator: no clips; it holds its parameters, and every state lasts stateLength.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public struct AnimatorStateInfo
    {
        public float length { get; internal set; }
    }

    public class Animator : Behaviour
    {
        public AnimatorCullingMode cullingMode;
        public float speed = 1f;
        /// <summary>Stand-in only: the length in seconds of every state, there being no clips.</summary>
        public float stateLength = 1f;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>The parameters in use: each name given a value other than false/0. Clearing a name never set adds none.</summary>
        public int parameterCount => parameters.Count;

        void Set(string name, object value, bool isDefault) { if (!isDefault || parameters.ContainsKey(name)) parameters[name] = value; }
        public void SetBool(string name, bool value) => Set(name, value, !value);
        public void SetFloat(string name, float value) => Set(name, value, value == 0f);
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { }
        public void StopPlayback() { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = stateLength };
    }
}
