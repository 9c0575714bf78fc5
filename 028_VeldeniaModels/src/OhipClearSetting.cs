/*
 * Holds four integer settings with an Id and an optional modification time, computer name and user
 * name. It has no logic, so what each integer means depends on the code that reads it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using UniversalCommunications;

namespace Veldenia.Models
{
	public class OhipClearSetting
	{
		public int Id { get; set; }

		public int ClearTrash { get; set; }

		public int ClearOhipFolder { get; set; }

		public int ArchiveInbox { get; set; }

		public int ArchiveAdjudicated { get; set; }

		public DateTime? ModifyDate { get; set; }

		public string ComputerName { get; set; }

		public string UserName { get; set; }
	}
}
