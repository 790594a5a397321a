/*
 * Rejects text printing, direct I/O, bill cheques and customer display commands on this cash
 * register: each of these five members throws NotSupportedException as soon as it is called,
 * before touching its arguments, so a caller gets no result object and must handle the exception
 * instead.
 */
using System;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin
{
    internal sealed partial class CashRegister
    {
        public CashRegisterResult PrintText(PrintTextTask task, IUser cashier, IViewManager viewManager)
        {
            throw new NotSupportedException();
        }

        public DirectIoResult DirectIo(DirectIoTask task, IUser cashier, IViewManager viewManager)
        {
            throw new NotSupportedException();
        }

        public CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The exception is thrown for any timeToIdle, including zero or negative spans, because
        /// the value is never examined.
        /// </summary>
        public void CustomerDisplayIdle(TimeSpan timeToIdle)
        {
            throw new NotSupportedException();
        }

        public void CustomerDisplayText(CustomerDisplayTextTask task)
        {
            throw new NotSupportedException();
        }
    }
}
