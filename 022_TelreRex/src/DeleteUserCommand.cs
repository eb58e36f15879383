/*
 * DELETE body that names a user by ID, so ID 4 gives "user 4".
 */
namespace TelreRex
{
	public class DeleteUserCommand : DeleteCommand
	{
		public int UserID { get; }

		public DeleteUserCommand(int userID)
		{
			UserID = userID;
		}

		protected override string GetText()
		{
			return $"user {UserID}";
		}
	}
}
