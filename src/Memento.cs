using System;
using Rendario.Imaging;

namespace Rendario.Imaging
{
  /// <summary>
  /// The Memento class is used to contain any mementos stored in the
  /// system Metadata. The memento items are kept within an internal
  /// collection which is maintained by the class.
  /// </summary>
  [Serializable]
  public class Memento
  {
    /// <summary>
    /// Stays null after the default constructor until Items is set; nothing here creates an empty
    /// collection.
    /// </summary>
    private MementoItemCollection mementoItems;

    /// <summary>
    /// Default constructor
    /// </summary>
    public Memento()
    {
    }

    /// <summary>
    /// This version of the constructor accepts an already created memento item
    /// collection.
    /// </summary>
    /// <param name="mementoItems"></param>
    public Memento(MementoItemCollection mementoItems)
    {
      // The collection is stored by reference, so later changes made through the caller's
      // collection show up in Items.
      this.mementoItems = mementoItems;
    }

    /// <summary>
    /// Converts the caller memento into Metadata for persistence.
    /// </summary>
    /// <returns>The Memento Metadata.</returns>
    public static Rendario.Common.Metadata.Interfaces.Quantified.IMetadataQuantified ConvertToMetadata(Memento memento)
    {
      Rendario.Imaging.gen.IMemento comMemento = MementoHelper.GetComMemento(memento);

      // The out argument overwrites only the local parameter, so the caller's Memento is not
      // replaced.
      return Rendario.Imaging.MementoHelper.CreateMementoFromCom(comMemento, out memento);
    }
    /// <summary>
    /// This property sets is and gets the memento item collection.
    /// </summary>
    public MementoItemCollection Items
    {
      get
      {
        return mementoItems;
      }
      set
      {
        // Null is accepted and replaces any existing collection.
        mementoItems = value;
      }
    }
  }
}
