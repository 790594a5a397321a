namespace Brarovo.Front.Api.FpoKyrgyzstanPlugin
{
    /// <summary>
    /// One instance per plugin, shared by all devices.
    /// </summary>
    sealed class RuntimeState
    {
        public bool IsStarted { get; set; }

        public bool IsSessionOpened { get; set; }

        public string? LastError { get; set; }
    }
}
