namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Enums
{
    /// <summary>
    /// Процент НДС - буква налоговой группы
    /// </summary>
    internal enum VATPerc
    {
        А = 0,
        Б = 20,
        Г = 9
    }
}
