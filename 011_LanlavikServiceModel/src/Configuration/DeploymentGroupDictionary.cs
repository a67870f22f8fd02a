/*
 * Names a string-keyed dictionary of deployment groups and adds no members.
 */
using System.Collections.Generic;

namespace Lanlavik.ServiceModel.Configuration
{
    class DeploymentGroupDictionary : Dictionary<string, DeploymentGroup>
    {
    }
}
