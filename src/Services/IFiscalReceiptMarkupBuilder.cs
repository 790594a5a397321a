/*
 * Builds receipt markup from a registered receipt: the fiscal block alone, or a whole receipt.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Brarovo.Front.Api.FpoKyrgyzstanPlugin.Api.Models;

namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin.Services
{
    internal interface IFiscalReceiptMarkupBuilder
    {
        IReadOnlyList<XElement> BuildFiscalBlock(ReceiptResponse receipt);

        XElement BuildStandaloneReceipt(ReceiptResponse receipt);
    }
}
