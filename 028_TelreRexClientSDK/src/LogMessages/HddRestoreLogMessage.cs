namespace TelreRex.Client.SDK;

public class HddRestoreLogMessage : HddWithModelLogMessage;
