/*
 * Carries the message text for every error that D77Base reports.
 */
using System;

namespace D77Library {
    public class D77Exception : Exception {
        public D77Exception(string Message)
            : base(Message) {
        }
    }
}
