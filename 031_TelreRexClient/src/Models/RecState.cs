/*
 * Three empty IRecState implementations, told apart only by their type.
 */
namespace TelreRex.Client.Models;

public class NoRecState: IRecState
{
}

public class MotionRecState: IRecState
{
}

public class ConstantRecState: IRecState
{
}
