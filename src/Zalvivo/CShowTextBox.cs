/*
 * Message carrying an entity, a UI RectTransform, text, a button label with a show flag, a target
 * vector and a screen offset.
 */
using System;
using UnityEngine;
using Zalvivo;
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class CShowTextBox : SollaVik.Message {

        public IGameEntityBehaviour entity;
        public RectTransform uiElement;
        public String text;
        public String buttonLabel;
        public bool showButton;
        public Vector3 targetVector;
        public Vector2 screenOffset;
    }
}
