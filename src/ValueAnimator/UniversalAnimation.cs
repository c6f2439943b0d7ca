/*
 * Lets a caller animate anything: the supplied callback receives the Data context, including its
 * eased progress, on every proccess step. start and end do nothing.
 */
using System;
using UnityEngine;

namespace ValueAnimator
{
    public class UniversalAnimation : Value
    {
        private float target, original;
        private Action<Data> procesFunction;

        public UniversalAnimation(Action<Data> procesFunction) : base()
        {
            this.procesFunction = procesFunction;
        }

        public override void proccess(Data context)
        {
            procesFunction(context);
        }
        public override void end(Data context)
        {

        }

        public override void start(Data context)
        {

        }
    }
}
