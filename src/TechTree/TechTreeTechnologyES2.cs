/*
 * Save record for one technology. It keeps the technology id and a flag that is true only when the
 * state is Completed. The parameterless constructor leaves id 0 and the flag false.
 */
namespace TechTree
{
    public class TechTreeTechnologyES2 : SaveObject
    {
        public int ID;
        public bool isClompleted;

        public TechTreeTechnologyES2()
        {
        }

        public TechTreeTechnologyES2(Evlemex.OccupyMars.TechTree.TechTreeTechnology data)
        {
            ID = data.TechnologyId;

            if(data.techState == Evlemex.OccupyMars.TechTree.TechTreeEnums.TechnologyState.Completed)
            {
                isClompleted = true;
                return;
            }

            isClompleted = false;
        }
    }
}
