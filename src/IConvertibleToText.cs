///	<summary>
/// 	Interface to be used for data objects which can be saved into a .txt file.
/// </summary>
public interface IConvertibleToText : IWritableData
{
	///	<summary>
	///	Method used to initialize data members from a text file.
	///	</summary>
	///	<param name="parser">Tool for reading a .txt file.</param>
	void LoadFromText(Parser parser);
}
