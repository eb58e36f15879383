/*
 * Pairs a to-do list id, parsed from a string, with its actions; Guid.Parse throws FormatException
 * on a malformed id.
 */
using TelreRex.Enterprise.Domain.Shared.EventsHandling;
using System;
using System.Collections.Generic;

namespace TelreRex.Client.Models;

public class ToDoListEventHandling
{
	public ToDoListId Id { get; }

	public IReadOnlyList<string> Actions { get; }

	public ToDoListEventHandling(string id, IReadOnlyList<string> action)
	{
		Id = new ToDoListId(Guid.Parse(id));
		Actions = action;
	}
}
