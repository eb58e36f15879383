namespace TelreRex.Client.SDK;

/// <summary>
/// A person of the face recognition's registry on one analytics server (Source).
/// </summary>
public class PersonInfo
{
	public string PersonID { get; set; }

	public string Name { get; set; }

	public string Surname { get; set; }

	public string Patronymic { get; set; }

	public IReadOnlyList<GroupList> GroupList { get; set; }

	public string Information { get; set; }

	public Gender Gender { get; set; }

	public DateTime Birthday { get; set; }

	public VideoMessage PhotoData { get; set; }

	public DateTime AddedDate { get; set; }

	public bool IsDeleted { get; set; }

	public Marker Source { get; set; }
}
