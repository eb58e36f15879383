namespace TelreRex.Client.SDK;

public class ReadConfigurationLogMessage : LogMessage;
