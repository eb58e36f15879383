/*
 * Holds a channel group's id, name and description, fixed at construction; the name must be
 * non-empty while id and description are unchecked.
 */
using System;
using Newtonsoft.Json;

namespace TelreRex.Analytics.SDK;

public class ChannelsGroup
{
  public string Id { get; }
  public string Name { get; }
  public string Description { get; }

  public ChannelsGroup(string id, string name, string description)
  {
    if (string.IsNullOrEmpty(name))
      throw new ArgumentException("Value cannot be null or empty.",
        nameof (name));
    Id = id;
    Name = name;
    Description = description;
  }
}
