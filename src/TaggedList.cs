using System.Collections.Generic;

/* This class is used to categorize certain lists.
 */
public class TaggedList<T,K> : List<T>
{
	/// <summary>
	/// Label for the list; it is default(K) unless the constructor is given one.
	/// </summary>
	public K Tag;
	
	public TaggedList(IEnumerable<T> src, K Tag) : base(src)
	{
		this.Tag = Tag;
	}
	
	public TaggedList() : base()
	{
		this.Tag = default(K);
	}
	
	public TaggedList (IEnumerable<T> src) : base (src)
	{
		this.Tag = default(K);
	}
}
