namespace Rendario.Imaging
{
    using System;

    /// <summary>
    /// A named section of a memento, holding items and nested sections.
    /// </summary>
    [Serializable]
    public class MementoItemSection : MementoItemCollection
    {
    }
}
