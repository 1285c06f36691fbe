// Stand-in for Unity's Space enum (UnityEngine): reference frame for Transform.Rotate/Translate.
namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }
}
