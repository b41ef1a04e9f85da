/// <summary>
/// The XPS creator record that every XpsFunctions call takes; it holds no data.
/// </summary>
internal struct CXpsCreator
{
}
