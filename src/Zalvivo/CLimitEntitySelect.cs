/*
 * Message carrying a list of game entities; the field starts null until assigned.
 */
using System.Collections.Generic;
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class CLimitEntitySelect : SollaVik.Message {

        public List<IGameEntityBehaviour> entities;
    }
}
