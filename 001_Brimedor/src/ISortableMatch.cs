/*
 * A match that can be ordered by an integer sort order and its last-updated time.
 */
using System;

public interface ISortableMatch
{
	int SortOrder { get; }

	DateTime Updated { get; }
}
