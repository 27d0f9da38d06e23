/*
 * Abstract base giving a document an _id string and creation time.
 */
using System;

public abstract class Doc
{
    public string _id;
    public DateTime Created;
}
