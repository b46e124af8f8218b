/*
 * Holds a Ground element paired with a Current element as plain public fields.
 */
using UnityEngine; 
using Zalvivo.Data;
using Zalvivo.Sim;
using Zalvivo.Sim.Elements;


namespace Zalvivo.Managers{
    public class DummyGround{

        public Zalvivo.Sim.Elements.Ground ground;
        public Zalvivo.Sim.Elements.Current source;
    }   
}
