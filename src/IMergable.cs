/// <summary>
/// Interface for a type that merges another value of type Value into itself.
/// </summary>
public interface IMergable<Value> {
	void Merge(Value other);
}
