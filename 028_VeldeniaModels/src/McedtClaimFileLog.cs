/*
 * Records one event against a claim file batch, with a status, user name, optional file name and
 * messages.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace Veldenia.Models
{
    public class McedtClaimFileLog
    {
        /// <summary>
        /// Builds an unsaved entry stamped with local time; ClaimFileBatchId stays 0 unless the
        /// caller sets it or attaches the batch.
        /// </summary>
        public static McedtClaimFileLog Add2Log(string evnt, int status, string userName, string fileName = null, string infoMessage = null, string errorMessage = null)
        {
            return new McedtClaimFileLog
            {
                Event = evnt,
                Status = status,
                TimeStamp = DateTime.Now,
                UserName = userName,
                InfoMessage = infoMessage,
                ErrorMessage = errorMessage,
                FileName = fileName
            };
        }

        /// <summary>
        /// An error message, when present, takes precedence over the info message.
        /// </summary>
        [NotMapped]
        public string Message => string.IsNullOrEmpty(ErrorMessage) ? InfoMessage : ErrorMessage;

        public int Id { get; set; }
        public int ClaimFileBatchId { get; set; }
        public string Event { get; set; }
        public int Status { get; set; }
        public DateTime TimeStamp { get; set; }
        public string UserName { get; set; }
        public string InfoMessage { get; set; }
        public string ErrorMessage { get; set; }
        public string FileName { get; set; }

        public virtual McedtClaimFileBatch McedtClaimFileBatch { get; set; }
    }
}
