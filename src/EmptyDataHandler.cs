using System.Collections.Generic;
using TalleRen;

/// <summary>
/// Data handler with no rows: every navigation call does nothing, and BOF and EOF both report true,
/// so loops that test either one end at once.
/// </summary>
internal sealed class EmptyDataHandler : DataHandler
{
	/// <summary>
	/// Private so that the shared Instance is the only object; its field collection is empty.
	/// </summary>
	private EmptyDataHandler()
	{
        m_Fields = new DataFieldCollection(new List<DataField>());
	}

    /// <summary>
    /// Returns True if pointer points to position before the first record
    /// and there are no records exist.
    /// </summary>
    /// <returns></returns>
	public override bool BOF()
	{
		// Always true, because with no records the cursor is at both ends at the same time.
		return true;
	}

    /// <summary>
    /// Returns True if pointer points to position after the last record
    /// and there are no records exist.
    /// </summary>
    /// <returns></returns>
	public override bool EOF()
	{
		return true;
	}

    /// <summary>
    /// Returns pointer to the current entity.
    /// </summary>
    /// <returns></returns>
	public override int GetBookmark()
	{
		// -1 marks the absence of a current record; SetBookmark ignores any value passed back.
		return -1;
	}

    /// <summary>
    /// Sets current entity to the very first entity in the <see cref="DataHandler"/>.
    /// </summary>
    public override void MoveFirst()
	{
	}

    /// <summary>
    /// Sets current entity to the last entity in the <see cref="DataHandler"/>.
    /// Used to count records.
    /// </summary>
    public override void MoveLast()
	{
	}

    /// <summary>
    /// Sets to next entity.
    /// </summary>
    public override void MoveNext()
	{
	}

    /// <summary>
    /// Sets to previous entity.
    /// </summary>
    public override void MovePrevious()
	{
	}

    /// <summary>
    /// Sets current entity.
    /// </summary>
    /// <param name="ptr"></param>
	public override void SetBookmark(int ptr)
	{
	}


    /// <summary>
    /// Returns count of entities.
    /// </summary>
	public override int Count
	{
		get
		{
			// Always zero, so counting code that calls MoveLast still gets no records.
			return 0;
		}
	}

	public static readonly EmptyDataHandler Instance = new EmptyDataHandler();
}
