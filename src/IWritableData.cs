///	<summary>
/// 	Common interface for data objects which can be written out.
/// </summary>
public interface IWritableData
{
    ///	<summary>
    ///	Method used to write object's data members.
    ///	</summary>
    ///	<param name="writer">Object with functions to write data.</param>
    void ToText(DataWriter writer);
}
