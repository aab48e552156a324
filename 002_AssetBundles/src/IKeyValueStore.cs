/// <summary>
/// Internal contract to read and write one string value.
/// </summary>
internal interface IKeyValueStore
{
    string ReadValue();
    void WriteValue(string value);
}
