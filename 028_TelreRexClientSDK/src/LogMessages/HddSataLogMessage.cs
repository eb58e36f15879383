namespace TelreRex.Client.SDK;

public class HddSataLogMessage : HddLogMessage;
