// Stand-in for PhysioTec.Lib.Model.PhProgram (PhysioTec.Lib, not served by any registry): a Physiotec program
// as the service hands it back, binary-serialized, in ExerciseGetProgramDetailsCommand.Result.
using System;

namespace PhysioTec.Lib.Model
{
    [Serializable]
    public class PhProgram
    {
        public long IdProgram { get; set; }
        public DateTime CreationDate { get; set; }
        public string Title { get; set; }
    }
}
