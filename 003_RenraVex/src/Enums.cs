namespace RenraVex.Enums
{
    // UserService.cs, UserService.3.cs and UserService.4.cs import this namespace but use none of
    // its types, so it is declared empty to keep those using directives valid.
}
