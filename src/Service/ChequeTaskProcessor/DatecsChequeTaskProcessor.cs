/*
 * Hooks into the cash register framework before and after fiscal operations, and only the refund
 * path does real work. When a cheque task is a refund and the cheque extensions carry a past order
 * id, it asks storage to link the refund's order id with that earlier order before the cheque is
 * processed. The hooks for sessions, pay-ins, pay-outs, X and Z reports and the after-cheque and
 * after-correction steps have empty bodies. The correction pre-hook returns null, and IsPrimary
 * reports false.
 */
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Interface;
using Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.Project;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Devices;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.DatecsCashRegisterPlugin.Service.ChequeTaskProcessor
{
    internal sealed class DatecsChequeTaskProcessor : IChequeTaskProcessor
    {
        /// <summary>
        /// This is the only state the processor holds, and it is used solely by
        /// BeforeDoChequeAction to record refund-to-original order links.
        /// </summary>
        private readonly IStorage            _storage;

        public bool IsPrimary => false;

        public BeforeDoChequeActionResult BeforeDoChequeAction(ChequeTask chequeTask, ICashRegisterInfo device, CashRegisterChequeExtensions chequeExtensions, IViewManager viewManager)
        {
            // Non-refund cheques and refunds without a past order id leave storage untouched.
            // Either way an empty result object is returned.
            if (SalesHelper.IsRefund(chequeTask))
            {
                // PastOrderId is nullable, so it is tested before Value is read. UpdateGuid
                // receives the refund's order id first and the original order id second.
                if (chequeExtensions.PastOrderId.HasValue)
                    _storage.UpdateGuid(chequeTask.OrderId, chequeExtensions.PastOrderId.Value);
            }

            return new BeforeDoChequeActionResult();
        }

        public void AfterDoChequeAction(ChequeTask chequeTask, PostResult result, ICashRegisterInfo device, IViewManager viewManager)
        {

        }

        public void AfterDoChequeAction(ChequeTask chequeTask, PostResult result, ICashRegisterInfo device, IOperationService operationService, IViewManager viewManager)
        { 
        }

        public void AfterDoFfd11CorrectionOnPaymentOrderAction(Ffd11CorrectionTask correctionTask, PostResult result, ICashRegisterInfo device, IViewManager viewManager)
        {

        }

        public void AfterOpenSession(ICashRegisterInfo          device, PostResult result, IViewManager viewManager)
        {

        }

        public void AfterPayIn(ICashRegisterInfo                device, decimal         sum,    PostResult result, IViewManager viewManager)
        {
        }

        public void AfterPayOut(ICashRegisterInfo               device, decimal         sum,    PostResult result, IViewManager viewManager)
        {
        }

        public void AfterXReport(ICashRegisterInfo              device,                         PostResult result, IViewManager viewManager)
        {

        }

        public void AfterZReport(ICashRegisterInfo              device,                         PostResult result, IUser        authUser, IViewManager viewManager)
        {
        }

        public BeforeDoChequeActionResult BeforeDoFfd11CorrectionOnPaymentOrderAction(Ffd11CorrectionTask correctionTask, ICashRegisterInfo device, IViewManager viewManager)
        {
            // This returns null rather than a new result object, unlike BeforeDoChequeAction.
            return null;
        }

        public void BeforeOpenSession(ICashRegisterInfo         device,                         IUser        authUser, IViewManager viewManager)
        {

        }

        public void BeforePayIn(ICashRegisterInfo               device, decimal         sumToPayIn,     bool       isCloseSession, IUser cashier, IViewManager viewManager)
        {

        }

        /// <summary>
        /// sumToPayOut is passed by reference so a processor can change the pay-out amount, but
        /// this empty body leaves it as the caller set it.
        /// </summary>
        public void BeforePayOut(ICashRegisterInfo              device, decimal         availableSum,   ref decimal sumToPayOut, bool isCloseSession, IUser      cashier,     IViewManager viewManager)
        {

        }

        public void BeforeXReport(ICashRegisterInfo             device,                         IUser        authUser,         IViewManager viewManager)
        {
        }

        public void BeforeZReport(ICashRegisterInfo             device, decimal         cashRest,       IUser        authUser,         IViewManager viewManager)
        {
        }

        public void AfterDoFfd11CorrectionOnPaymentOrderAction(Ffd11CorrectionTask correctionTask, PostResult result, ICashRegisterInfo device, IOperationService operationService, IViewManager viewManager)
        {
        }

        public DatecsChequeTaskProcessor(IStorage storage)
        {
            _storage = storage;
        }
    }
}
