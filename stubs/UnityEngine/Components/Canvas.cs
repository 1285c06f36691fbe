// Stand-in for Unity's Canvas (UnityEngine): a Behaviour whose enabled flag shows or hides the UI under it.
namespace UnityEngine
{
    public class Canvas : Behaviour { }
}
