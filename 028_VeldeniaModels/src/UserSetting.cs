/*
 * Maps a setting row that declares only an integer Id.
 */
using System;
using System.Collections.Generic;

namespace Veldenia.Models
{
    public class UserSetting
    {
        public int Id { get; set; }
    }
}
