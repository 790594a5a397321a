// Stand-in for the host SDK's device data: states, settings, results and the cash register
// interfaces, with only the members the plug-in uses.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Device;
using Brarovo.Front.Api.Data.Device.Results;
using Brarovo.Front.Api.Data.Device.Settings;
using Brarovo.Front.Api.Data.Device.Tasks;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.UI;

namespace Brarovo.Front.Api.Data.Device
{
    public enum State
    {
        Stopped,
        Starting,
        Started,
        Stopping,
    }

    public interface ICafeSession
    {
    }

    public interface ICashRegisterInfo
    {
        Guid Id { get; }
    }

    public sealed class CashRegisterInfo : ICashRegisterInfo
    {
        public Guid Id { get; set; }
    }
}

namespace Brarovo.Front.Api.Data.Device.Settings
{
    public class DeviceSettings
    {
        public bool Autorun { get; set; }
    }

    public sealed class CashRegisterSettings : DeviceSettings
    {
        public string FactoryCode { get; set; }
        public string Description { get; set; }
        public List<DeviceSetting> Settings { get; set; }
        public DeviceCustomEnumSetting OfdProtocolVersion { get; set; }
        public List<FiscalRegisterPaymentType> FiscalRegisterPaymentTypes { get; set; }
        public List<FiscalRegisterTaxItem> FiscalRegisterTaxItems { get; set; }
    }

    public abstract class DeviceSetting
    {
        public string Name { get; set; }
        public string Label { get; set; }
    }

    public sealed class DeviceStringSetting : DeviceSetting
    {
        public string Value { get; set; }
        public int MaxLength { get; set; }
    }

    public enum DeviceNumberSettingKind
    {
        Integer,
        Decimal,
    }

    public sealed class DeviceNumberSetting : DeviceSetting
    {
        public decimal Value { get; set; }
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public DeviceNumberSettingKind SettingKind { get; set; }
    }

    public sealed class DeviceBooleanSetting : DeviceSetting
    {
        public bool Value { get; set; }
    }

    public sealed class DeviceCustomEnumSetting : DeviceSetting
    {
        public bool IsList { get; set; }
        public List<DeviceCustomEnumSettingValue> Values { get; set; }
    }

    public sealed class DeviceCustomEnumSettingValue
    {
        public DeviceCustomEnumSettingValue()
        {
        }

        public DeviceCustomEnumSettingValue(string name, string label)
        {
            Name = name;
            Label = label;
        }

        public string Name { get; set; }
        public string Label { get; set; }
        public bool IsDefault { get; set; }
    }

    public sealed class FiscalRegisterPaymentType
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public sealed class FiscalRegisterTaxItem
    {
    }

    public sealed class CashRegisterDriverParameters
    {
        public bool CanPrintBarcode { get; set; }
        public bool CanPrintImage { get; set; }
        public bool CanPrintLogo { get; set; }
        public bool CanPrintQRCode { get; set; }
        public bool CanPrintText { get; set; }
        public bool CanUseFontSizes { get; set; }
        public int? Dpi { get; set; }
        public int Font0Width { get; set; }
        public int Font1Width { get; set; }
        public int Font2Width { get; set; }
        public bool IsCustomDuplicateCheckSupported { get; set; }
        public bool PrintDetailedChequeWithPrepay { get; set; }
    }
}

namespace Brarovo.Front.Api.Data.Device.Results
{
    public sealed class CashRegisterResult(
        decimal? cashPaymentsSum,
        decimal? cashPaymentsCashBoxSum,
        int? chequeNumber,
        string cashError,
        string registrationNumber,
        int? session,
        int? chequeSessionNumber,
        string dateTime,
        string qrCode,
        string barCode,
        bool? duplicate)
    {
        public decimal? CashPaymentsSum { get; set; } = cashPaymentsSum;
        public decimal? CashPaymentsCashBoxSum { get; set; } = cashPaymentsCashBoxSum;
        public int? ChequeNumber { get; set; } = chequeNumber;
        public string CashError { get; set; } = cashError;
        public string RegistrationNumber { get; set; } = registrationNumber;
        public int? Session { get; set; } = session;
        public int? ChequeSessionNumber { get; set; } = chequeSessionNumber;
        public string DateTime { get; set; } = dateTime;
        public string QrCode { get; set; } = qrCode;
        public string BarCode { get; set; } = barCode;
        public bool? Duplicate { get; set; } = duplicate;
        public string DocumentNumber { get; set; }
        public string DocumentSign { get; set; }
        public string RtcDateTime { get; set; }
        public string FnSerialNumber { get; set; }
        public string SerialNumber { get; set; }
        public int? SaleNumber { get; set; }
        public decimal? CashSum { get; set; }
        public decimal? TotalIncomeSum { get; set; }
    }

    public sealed class CashRegisterStatus
    {
        public int? SessionStatus { get; set; }
        public double? CashPaymentSum { get; set; }
    }

    public sealed class DeviceInfo
    {
        public State State { get; set; }
        public string Comment { get; set; }
        public DeviceSettings Settings { get; set; }
    }

    public sealed class QueryInfoResult
    {
        public bool CapQueryElectronicJournalByLastSession { get; set; }
        public List<FiscalRegisterPaymentType> PaymentTypesInfo { get; set; }
        public List<FiscalRegisterTaxItem> TaxesInfo { get; set; }
        public List<SupportedCommand> SupportedCommands { get; set; }
    }

    public sealed class SupportedCommand
    {
    }

    public sealed class DirectIoResult
    {
    }
}

namespace Brarovo.Front.Api.Devices
{
    public interface ICashRegisterFactory
    {
        string FactoryCode { get; }
        string Description { get; }
        DeviceSettings DefaultDeviceSettings { get; }
        ICashRegister Create(Guid deviceId, CashRegisterSettings settings);
    }

    public interface ICashRegister
    {
        Guid DeviceId { get; }
        string DeviceName { get; }
        DeviceInfo GetDeviceInfo();
        void Start();
        void Stop();
        void Setup(DeviceSettings newSettings);
        void RemoveDevice();
        CashRegisterResult DoCheque(ChequeTask chequeTask, IViewManager viewManager, IOperationDataContext context, IOperationService operationService);
        CashRegisterResult DoBillCheque(BillTask billTask, IViewManager viewManager);
        CashRegisterResult GetCashRegisterData();
        CashRegisterResult DoZReport(ICafeSession cafeSession, ZReportTask task, IUser cashier, IViewManager viewManager);
        CashRegisterStatus GetCashRegisterStatus(GetCashRegisterStatusTask task);
        CashRegisterResult DoXReport(XReportTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoOpenSession(OpenSessionTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoPayIn(PayInTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult DoPayOut(PayOutTask task, IUser cashier, IViewManager viewManager);
        CashRegisterResult PrintText(PrintTextTask task, IUser cashier, IViewManager viewManager);
        DirectIoResult DirectIo(DirectIoTask task, IUser cashier, IViewManager viewManager);
        void OpenDrawer(IUser cashier, IViewManager viewManager);
        bool IsDrawerOpened();
        QueryInfoResult GetQueryInfo();
        CashRegisterDriverParameters GetCashRegisterDriverParameters();
        void CustomerDisplayIdle(TimeSpan timeToIdle);
        void CustomerDisplayText(CustomerDisplayTextTask task);
    }
}
