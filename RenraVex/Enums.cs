namespace RenraVex.Enums
{
    // UserService.cs, UserService.Pay.cs and UserService.Account.cs import this namespace but use none of
    // its types, so it is declared empty to keep those using directives valid.
}
