/*
 * Defines a generic callback that takes a response whose type implements IResponseData and has a
 * parameterless constructor.
 */
namespace ServerSDK {
	public delegate void ResponseDelegate<T>(T response) where T: IResponseData, new();
}
