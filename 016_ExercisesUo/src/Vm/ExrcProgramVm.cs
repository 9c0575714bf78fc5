/*
 * Wraps an EXRC_Program entity for display, exposing its fields as read-only properties.
 * PatientName and CaseNo read through Backend.Client_Case, so that navigation and its Client must
 * be loaded.
 */
using System;
using Veldenia.Models;
using Veldenia.Models.AbstractLayer;

namespace Exercises.Uo.Vm
{
    public class ExrcProgramVm : AbstractEntity
    {
        public ExrcProgramVm(EXRC_Program backend)
        {
            Backend = backend;
        }

        public EXRC_Program Backend { get; }

        public string ProgramName => Backend.program_name;

        public DateTime? LastModDate => Backend.last_mod_date;

        public decimal? IdFile => Backend.IdFile;

        public string UserName => Backend.UserName;

        public string PatientName => Backend.Client_Case.Client.ClientName;

        public string CaseNo => Backend.Client_Case.CaseInfo;
    }
}
