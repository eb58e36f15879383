namespace TelreRex.Client.SDK;

public class HddSmartLogMessage : HddLogMessage;
