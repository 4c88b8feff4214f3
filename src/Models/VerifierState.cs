using Newtonsoft.Json;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Models
{
    /// <summary>
    /// Состояние вериферов
    /// </summary>
    internal class VerifierState
    {
        /// <summary>
        /// Сумма всех заказов внесенных в кассу
        /// </summary>
        public decimal? TotalIncomeSum { get; set; }

        /// <summary>
        /// Сериализует состояние
        /// </summary>
        public static string SerializeState(VerifierState verifierState)
        {
            return JsonConvert.SerializeObject(verifierState);
        }

        /// <summary>
        /// Десериализует состояние
        /// </summary>
        public static VerifierState DeserializeState(string data)
        {
            var state = JsonConvert.DeserializeObject<VerifierState>(data);

            return state;
        }
    }
}
