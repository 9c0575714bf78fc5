/*
 * Maps a contact row that declares only an integer Id.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class ThirdPartyContact
    {
        public int Id { get; set; }
    }
}
