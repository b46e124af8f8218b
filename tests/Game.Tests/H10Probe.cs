using System;
using System.Linq;
using SollaVik;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Zalvivo;
using Zalvivo.Managers;
using Zalvivo.Interfaces;
using Zalvivo.Sim;
using Zalvivo.Data;

namespace Game.Tests
{
    public class H10Probe : LevelTest
    {
        private readonly ITestOutputHelper o;
        public H10Probe(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void Probe()
        {
            modules = Boot();
            var panel = Notifications();
            Messenger.AddListener<NEntityNotification>(n => { if (n.type != EntityNotificationType.PRODUCER && n.type != EntityNotificationType.NONE) o.WriteLine($"t={HyperTime.time} {n.entity?.Data.Coord.x},{n.entity?.Data.Coord.y} {n.type} {n.show}"); });
            Play("02_01_breakdown");
            for (int i = 0; i < 12; i++)
            {
                Step(0.5f);
                o.WriteLine($"t={HyperTime.time} windows=" + string.Join(";", panel.GetComponentsInChildren<NotificationWindow>().Where(w => w.gameObject.activeSelf).Select(w => w.owner?.Data.Coord.x + ":" + w.notificationType)));
            }
        }
    }
}
