using System;
using System.Collections.Generic;
using Veldenia.Models;

namespace SolnoVel.Models;

/// <summary>The client chosen for a preview or a document, with the cases to choose from.</summary>
public class ClientInfo
{
    public double client_id { get; set; }
    public string first_name { get; set; }
    public string last_name { get; set; }
    public string middle_name { get; set; }
    public string gender { get; set; }
    public DateTime? DOB { get; set; }
    public ICollection<Client_Case> Client_Case { get; set; }

    public string FullName => $"{last_name}, {first_name} {middle_name}".Trim();

    public override string ToString() => FullName;
}
