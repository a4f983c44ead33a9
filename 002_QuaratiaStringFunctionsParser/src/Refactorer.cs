/*
 * Renames variables inside expression text. Names registered with AddItemToRefactor are matched
 * case-insensitively against STOs recorded during parsing, and Refactor splices the new names in
 * at their recorded start offsets.
 */
using System;
using System.Collections.Generic;

namespace Quaratia.StringFunctionsParser
{
    public class Refactorer
    {
        private readonly Dictionary<string, string> _ItemsToRefactor;
        private readonly List<STO> _InstancesToRefactor;

        public Refactorer()
        {
            _ItemsToRefactor = new Dictionary<string, string>();
            _InstancesToRefactor = new List<STO>();
        }

        public void AddItemToRefactor(string name, string newName)
        {
            // Keys are lowercased, so adding a name twice in any casing throws.
            _ItemsToRefactor.Add(name.ToLower(), newName);
        }

        public void AddInstanceToRefactor(STO var)
        {
            if(_ItemsToRefactor.ContainsKey(var.Name.ToLower()))
                _InstancesToRefactor.Add(var);
        }

        public void ClearInstances()
        {
            _InstancesToRefactor.Clear();
        }

        public string Refactor(string expression)
        {
            // Descending order edits later offsets first, so earlier offsets stay valid; renaming
            // a to total in a + a edits offset 4, then 0.
            _InstancesToRefactor.Sort((a, b) => b.Location - a.Location);
            foreach(var instance in _InstancesToRefactor)
            {
                expression = expression.Substring(0, instance.Location) + _ItemsToRefactor[instance.Name.ToLower()] + expression.Substring(instance.Location + instance.Name.Length);
            }
            return expression;
        }
    }
}
