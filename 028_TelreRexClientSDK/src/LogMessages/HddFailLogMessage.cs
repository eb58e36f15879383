namespace TelreRex.Client.SDK;

public class HddFailLogMessage : HddWithModelLogMessage;
