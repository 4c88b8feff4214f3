namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Enums
{
    /// <summary>
    /// Вид сторно: ошибка оператора, возврат, уменьшение налоговой базы
    /// </summary>
    internal enum StornoType
    {
        E = 'E',
        R = 'R',
        T = 'T'
    }
}
